// The start: `dotnet run --project example [-- SAVE_FOLDER [SEED]]`, then one command a line on standard input.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		string folder = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "saves");
		var host = new Host(folder, args.Length > 1 ? int.Parse(args[1]) : (int?)null);
		Console.WriteLine(host.Show());
		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			if (line.Trim() == "" || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			Console.WriteLine(host.Execute(line));
		}
	}
}
