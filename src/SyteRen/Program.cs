/*
 * Console entry point that reads an operation and an add-in command name from the first two
 * arguments, builds a ProcessOperation that logs to the console, looks up add-in info, and
 * dispatches on the operation. Any operation other than Activate, Deactivate or SetLoadBehavior3,
 * including Unknown, goes to RegisterOrUnregister.
 */
using System;

namespace SyteRen
{
    class ConsoleLog : ILog
    {
        public void Log(string message)
        {
            Console.WriteLine(message);
        }
    }

    static class Program
    {
        // SyteRen <Operation> <AddinCommandName> [arguments]
        static void Main(string[] args)
        {
            Operation operation;
            AddinCommandName addinCommandName;
            // With fewer than two arguments both values become Unknown, even if args[0] parses;
            // for example, "SyteRen Activate" gives Unknown for both.
            if (args.Length < 2 || !Enum.TryParse(args[0], out operation))
                operation = Operation.Unknown;
            if (args.Length < 2 || !Enum.TryParse(args[1], out addinCommandName))
                addinCommandName = AddinCommandName.Unknown;
            string argument1 = args.Length > 2 ? args[2] : string.Empty;
            string argument2 = args.Length > 3 ? args[3] : string.Empty;

            ProcessOperation processOperation = new ProcessOperation(new ConsoleLog());
            // This runs before the switch, so it is called for every operation, even
            // SetLoadBehavior3, which never uses its result.
            AddinProtInfo addinProtInfo = processOperation.GetAddinProtInfo(addinCommandName, argument1);
            switch (operation)
            {
                case Operation.Activate:
                    processOperation.Activate(operation, addinCommandName, addinProtInfo, argument1, argument2);
                    break;
                case Operation.Deactivate:
                    processOperation.Deactivate(operation, addinCommandName, addinProtInfo);
                    break;
                case Operation.SetLoadBehavior3:
                    // Any fourth argument other than exactly "x86", including an empty one,
                    // selects x64.
                    ProcessOperation.ReturnLoadBehaviorTo3(argument1, argument2 == "x86" ? Bitness.x86 : Bitness.x64);
                    break;
                default:
                    processOperation.RegisterOrUnregister(operation, addinCommandName, addinProtInfo, argument1);
                    break;
            }
        }
    }
}
