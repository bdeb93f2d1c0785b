/*
 * Contracts for table-based config. An IConfig loads all tables, validates them with an error
 * callback and hands out tables by type or, for named tables, by type and name. Each IConfigTable
 * takes a jagged string array with optional source files, then validates, processes and can drop
 * its data, and offers typed cell reads by row and column.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DRARITEC.Generic.Config {
	public interface IConfig {
		T GetTable<T> () where T : class, IConfigTable;
		T GetTable<T> (string name) where T : class, INamedConfigTable;
		
		void LoadAll ();
		bool ValidateAll (Action<string> errorHandler);
		/// <summary>
		/// The new() constraint lets the loader construct the table itself before filling it from
		/// the reader.
		/// </summary>
		T LoadTable<T> (StreamReader reader) where T : class, IConfigTable, new ();
	}
	
	public interface IConfigTable {
		string Type { get; }
		string ReadableName { get; }
		IEnumerable<string[]> Rows { get; }
		string[] Header { get; }
		IEnumerable<string> SourceFiles { get; }

		/// <summary>
		/// Carries the failing table with two integers and a message, so one handler can report
		/// errors from any table.
		/// </summary>
		event Action<IConfigTable, int, int, string> ValidationFailed;

		void LoadData (string[][] stringTable, IEnumerable<string> sourceFiles);
		void LoadData (string[][] stringTable);
		bool Validate ();
		void Process ();
		void DropData ();

        int GetInt(int row, int column);
        float GetFloat(int row, int column);
        string GetString(int row, int column);
        bool CheckCell(int row, int column);
	}
	
	public interface IConfigurable {
		void Configure(params IConfigTable[] configTables);
	}

    /// <summary>
    /// Adds the Name that the named GetTable overload requires through its constraint.
    /// </summary>
    public interface INamedConfigTable : IConfigTable {
		string Name { get; }
	}
}
