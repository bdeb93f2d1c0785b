using System;
using DRARITEC.Generic;
using System.IO;                 //needed for String/StringReader
using UnityEngine;               //Needed for Unity methods + TextAsset
namespace DRARITEC.Unity
{
    /// <summary>
    /// Implementation of {@link FileReader} that uses the Unity3D Resources system.
    /// </summary>
    public class ResourceReader : IFileReader
    {
        /// <summary>
        /// Public constructor
        /// </summary>
        public ResourceReader()
        {

        }

        /// <summary>
        /// Open a file for reading using the Unity3D Resources system.  The file should be located in a
        /// Resources folder in the root of one of the Assets folders within the Unity project/solution.
        /// In this situation, standard forward slashes work on Windows.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns>The reader used to parse the data.</returns>
        public TextReader OpenFile(string filename)
        {
            TextReader reader;
            reader = TryOpenFile(filename);

            // Unlike TryOpenFile, a missing asset here is an exception rather than null.
            if (reader == null)
            {
                throw new Exception("Text Asset didn't load properly! " + filename);
            }

            return reader;
        }

        /// <summary>
        /// filename is a path relative to a Resources folder, without extension. Returns null when
        /// no TextAsset is found there. The whole text is held in memory by the reader.
        /// </summary>
        public TextReader TryOpenFile(string filename)
        {
            TextAsset ta = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
            if (ta != null)
            {
                TextReader reader = new StringReader(ta.text);
                return reader;
            }
            
            return null;
        }
    }
}
