// Part of the stand-in device: the program. It starts the phone on the device folder (option
// --device DIR, else SMARTACCOUNT_DEVICE, else ./device; --smtp also runs the mail server
// stand-in, see Phone.Smtp) and wires standard input and output to it: one command a line, so a
// file of commands replays a run.
using System;
using System.Threading.Tasks;

namespace SmartAccount.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string device = Environment.GetEnvironmentVariable("SMARTACCOUNT_DEVICE");
            bool smtp = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--device" && i + 1 < args.Length)
                {
                    device = args[++i];
                }
                else if (args[i] == "--smtp")
                {
                    smtp = true;
                }
                else if (args[i] == "--help" || args[i] == "-h")
                {
                    Console.WriteLine("dotnet run --project stubs/AndroidHost [--device DIR] [--smtp]");
                    Console.Write(Phone.Help + Environment.NewLine);
                    return 0;
                }
            }
            if (string.IsNullOrEmpty(device))
            {
                device = "device";
            }
            bool echo = Console.IsInputRedirected;
            using (var phone = new Phone { Smtp = smtp })
            {
                Console.Write(phone.Start(device));
                while (!phone.Ended)
                {
                    var read = Task.Run(Console.In.ReadLine);
                    while (!read.IsCompleted && !phone.Ended)
                    {
                        Console.Write(phone.Idle(50));
                    }
                    if (phone.Ended)
                    {
                        Console.Write(phone.Screen());
                        break;
                    }
                    string line = read.Result;
                    if (line == null)
                    {
                        break;
                    }
                    if (line.Trim() == "" || line.TrimStart().StartsWith("#"))
                    {
                        continue;
                    }
                    if (echo)
                    {
                        Console.WriteLine("> " + line.Trim());
                    }
                    Console.Write(phone.Run(line));
                }
            }
            return 0;
        }
    }
}
