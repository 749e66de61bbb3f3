// Stand-in for the Android device's screen and touch: reads commands from standard input, prints the screen after each.
using System;
using CyroTix.Host;

var host = AppHost.Start();
Console.WriteLine(host.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    if (line.Length == 0) continue;
    if (line == "quit") break;
    Console.WriteLine(host.Send(line));
}
host.Stop();
