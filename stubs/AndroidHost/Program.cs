// Stand-in for the Android launcher: starts the app on the host, then runs the commands read from standard input.
using System;
using AndroidHost;

Device.Start();
for (var line = Console.ReadLine(); line != null && line.Trim() != "quit"; line = Console.ReadLine())
	Device.Execute(line);
Device.Execute("quit");
