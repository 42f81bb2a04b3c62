using System;
using System.IO;
using System.Reflection;

namespace XAMLStudioControls.Utilities
{
	public static class Utility
	{
		/// <summary>
		/// Folder that holds this assembly's file, taken from the escaped CodeBase as a local path,
		/// so that a '#' in a folder name isn't cut off as a URI fragment.
		/// </summary>
		public static string RuntimeDirectory
		{
			get
			{
				var codeBase = new Uri(Assembly.GetExecutingAssembly().EscapedCodeBase);
				return Path.GetDirectoryName(codeBase.LocalPath);
			}
		}
	}
}
