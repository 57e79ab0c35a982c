/*
 * Runs HttpsCommands once on the command line when arguments are given, or otherwise shows a
 * console menu that loops until 0 is entered, each choice sending one command word.
 */
using System;
using System.Linq;
using Alvezo.Modules.Feature.Https.HttpsCommand;

public class Program
{
    private static void Main(string[] args)
    {
        if(args.Length > 0)
        {
            HttpsCommands httpsCommands = new (null, null);
            // Passes Environment's full command line, whose first element is the program's own
            // path, rather than args.
            httpsCommands.ParseCommandLineAndExecuteCommands(Environment.GetCommandLineArgs());
            return;
        }
        while(true)
        {
            Console.WriteLine("1) Install certificate to local machine certificate store.");
            Console.WriteLine("2) Check certificate for local machine.");
            Console.WriteLine("0) Close program.");
            // Non-numeric input fails TryParse, as does a null from ReadLine, and leads to the
            // else branch.
            if (int.TryParse(Console.ReadLine(), out int order))
            {
                switch (order)
                {
                    case 0:
                        return;
                    case 1:
                        // Each choice builds a fresh HttpsCommands, so no state carries between
                        // choices.
                        new HttpsCommands(null, null).ParseCommandLineAndExecuteCommands(new string[] { "autocert" }.AsEnumerable());
                        break;
                    case 2:
                        new HttpsCommands(null,null).ParseCommandLineAndExecuteCommands(new string[] { "autocheck" }.AsEnumerable());
                        break;
                    default:
                        Console.WriteLine("Invalid input.");
                        break;
                }
            }
            else
            {
                Console.WriteLine("Invalid input.");
            }
        }
    }
}
