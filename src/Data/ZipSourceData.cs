/*
 * Splits a source path into directory, file name, name without extension and extension. It can
 * take either one full path or a directory and file name given separately.
 */
using System.Collections.Generic;
using System.Linq;
using DoPatch.Tools;

namespace DoPatch.Data
{
	public class ZipSourceData
	{
		private string _DIR;
		public string DIR { get { return _DIR; } }

		private string _FILEWITHOUTEXTENSION;
		public string FILEWITHOUTEXTENSION { get { return _FILEWITHOUTEXTENSION; } }

		private string _FILE;
		public string FILE { get { return _FILE; } }

		private string _EXTENSION;
		public string EXTENSION { get { return _EXTENSION; } }

		public ZipSourceData(string path)
		{
			// For "data/patch.zip" these three calls give "patch", then ".zip" including the dot,
			// then "patch.zip".
			_FILEWITHOUTEXTENSION = System.IO.Path.GetFileNameWithoutExtension(path);
			_EXTENSION = System.IO.Path.GetExtension(path);
			_FILE = System.IO.Path.GetFileName(path);
			string[] dirs = PathTool.PathSplit(path);
			List<string> dirList = new List<string>();
			foreach (string s in dirs)
			{
				// Segments other than the file name are kept and joined back with
				// PathTool.PathCombine to form the directory.
				if (s != _FILE)
				{
					dirList.Add(s);
				}
			}
			_DIR = PathTool.PathCombine(dirList.ToArray());
		}

		public ZipSourceData(string DIR, string FILE)
		{
			_DIR = DIR;
			_FILE = FILE;
			_FILEWITHOUTEXTENSION = System.IO.Path.GetFileNameWithoutExtension(FILE);
			_EXTENSION = System.IO.Path.GetExtension(FILE);
		}
	}
}
