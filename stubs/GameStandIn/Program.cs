// Stand-in for the programs DoPatch starts and that can't be had here: the game client
// (DO.exe), the Unity client (unity\wedo.exe) and the updater (Update_adv.exe). It appends the
// name it was started as and its arguments to standin.log in the working folder and exits.
// Started as the updater with "patch <patcher> <downloaded patcher> ...", it also puts the
// downloaded patcher in place of the patcher, which is the updater's work.
using System;
using System.IO;

static class GameStandIn
{
    static void Main(string[] args)
    {
        string name = Path.GetFileName(Environment.GetCommandLineArgs()[0]);
        File.AppendAllText("standin.log", name + " " + string.Join(" ", args) + Environment.NewLine);
        if (args.Length >= 3 && args[0] == "patch" && File.Exists(args[2]))
        {
            File.Delete(args[1]);
            File.Copy(args[2], args[1]);
        }
    }
}
