/*
 * Pairs a directory with a file name; both are set once by the constructor and are read-only
 * afterwards.
 */
namespace DoPatch.Data
{
	public class PathData
	{
		private string _DIR;
		public string DIR { get { return _DIR; } }

		private string _FILE;
		public string FILE { get { return _FILE; } }

		public PathData(string dir, string file)
		{
			_DIR = dir;
			_FILE = file;
		}
	}
}
