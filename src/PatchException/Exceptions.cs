/*
 * Four exception types that carry only a message string; Config's file constructor turns any
 * row-parsing failure into a CSVException.
 */
namespace DoPatch.PatchException
{
	public class CheckException : System.Exception
	{
		public CheckException(string msg) : base(msg)
		{
		}
	}

	public class LzssException : System.Exception
	{
		public LzssException(string msg) : base(msg)
		{
		}
	}

	public class CSVException : System.Exception
	{
		public CSVException(string msg) : base(msg)
		{
		}
	}

	public class DownloadException : System.Exception
	{
		public DownloadException(string msg) : base(msg)
		{
		}
	}
}
