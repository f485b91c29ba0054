// Host: the start program; feeds typed commands from stdin to a GameHost and prints what each printed.
using System;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			var host = new GameHost();
			Console.Write(host.Start());
			string line;
			while (!host.Quit && (line = Console.ReadLine()) != null) {
				Console.Write(host.Run(line));
				Console.Out.Flush();
			}
			// As Unity's player does on quit.
			UnityEngine.PlayerPrefs.Save();
			return 0;
		}
	}
}
