using System;
using System.IO;
using System.Reflection;

namespace XAMLStudioControls.Utilities
{
	public static class Utility
	{
		/// <summary>
		/// Folder that holds this assembly's file, taken from CodeBase as a local path.
		/// </summary>
		public static string RuntimeDirectory
		{
			get
			{
				var urlCB = new Uri(Assembly.GetExecutingAssembly().CodeBase);
				string pathCB = Path.GetDirectoryName(urlCB.LocalPath);
				
				return pathCB;
			}
		}
	}
}
