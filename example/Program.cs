using System;
using System.IO;

// The example host: plays the chart of one input file, printing each judgement as it happens and the result.
if (args.Length != 1)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- <play.json>");
    return 1;
}
PlayScene scene = PlayScene.Build(PlayFile.Read(File.ReadAllText(args[0])));
scene.print = Console.WriteLine;
scene.Run();
Console.WriteLine(scene.Result());
return 0;
