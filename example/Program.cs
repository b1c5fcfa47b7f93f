using System;

namespace Example
{
    // The start: boots at Preload (moving on to the scene named by the argument; --delete-data clears saved preferences first) and runs typed commands.
    public static class Program
    {
        public static void Main(string[] args)
        {
            string scene = Array.Find(args, a => !a.StartsWith("--"));
            Session.Boot(scene ?? "MainMenu", Array.IndexOf(args, "--delete-data") >= 0);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string output = Session.Execute(line);
                if (output.Length > 0) Console.WriteLine(output);
            }
            Console.WriteLine(Session.ErrorReport());
        }
    }
}
