/*
 * Opens text files by name, with a plain and a Try variant.
 */
using System.IO;
using UnityEngine;

namespace DRARITEC.Generic {
	public interface IFileReader {
		TextReader OpenFile (string filename);
		TextReader TryOpenFile (string filename);
	}
}
