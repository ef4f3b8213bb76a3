// The start: dotnet run --project example -- SCENE [NAME=VALUE ...] < events.txt (see README.md).
using System;
using System.Linq;

public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length == 0)
		{
			Console.Error.WriteLine("usage: dotnet run --project example -- GamePlay|PackageLevel [NAME=VALUE ...] < events.txt");
			return 2;
		}
		if (!Host.Start(args[0], args.Skip(1).ToArray()))
			return 2;
		string line;
		while ((line = Console.ReadLine()) != null)
			if (!Host.Event(line))
				return 0;
		Host.Quit();
		return 0;
	}
}
