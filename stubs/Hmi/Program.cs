// Stand-in of the robot controller's HMI (the host): loads the plug-in assembly named on the command line,
// connects its plug-in to the stand-in model and reads standard input a line at a time: a command number,
// or, while a dialog is open, the index of the answer pressed. After each line it prints what is new.
using System;
using System.Reflection;
using BelneVel.KRCModel;
using BelneVel.KRCModel.LogBook;
using BelneVel.KRCModel.Messages;
using BelneVel.KRCModel.Robot;
using BelneVel.KRCModel.Robot.PowerManagement;
using BelneVel.PlugIn;

namespace BelneVel.Hmi
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            PlugInService plugIn = null;
            foreach (Type type in Assembly.LoadFrom(args[0]).GetTypes())
            {
                if (type.IsSubclassOf(typeof(PlugInService)) && type.IsDefined(typeof(PlugInQualityAttribute), false))
                    plugIn = (PlugInService)Activator.CreateInstance(type);
            }
            HmiModel model = new HmiModel();
            plugIn.Connect(model);
            PowerManager power = ((IRobot)model.GetService(typeof(IRobot))).PowerManagement;
            PowerStartTypes startType = power.StartType;
            Console.WriteLine("Plug-in " + plugIn.GetType().FullName + " loaded; power start type " + startType);

            int messagesShown = 0;
            int logsShown = 0;
            DialogData dialog = null;
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                short number;
                if (!Int16.TryParse(line.Trim(), out number))
                {
                    Console.WriteLine("Type a number");
                    continue;
                }
                if (dialog != null)
                {
                    DialogData answered = dialog;
                    dialog = null;
                    answered.Press(number);
                }
                else if (!plugIn.RunCommand(number))
                {
                    Console.WriteLine("No command " + number);
                }

                for (; messagesShown < model.Messages.Shown.Count; messagesShown++)
                {
                    MessageData message = model.Messages.Shown[messagesShown];
                    Console.WriteLine(message.Type + " " + message.Number + " " + message.Key + " [" + String.Join(", ", message.Parameters) + "]");
                    if (message is DialogData)
                    {
                        dialog = (DialogData)message;
                        for (int i = 0; i < dialog.Answers.Length; i++)
                        {
                            if (dialog.Answers[i].Length > 0)
                                Console.WriteLine("  " + i + ": " + dialog.Answers[i]);
                        }
                    }
                }
                for (; logsShown < model.LogBook.Entries.Count; logsShown++)
                {
                    LogData log = model.LogBook.Entries[logsShown];
                    Console.WriteLine("LOG " + log.LogClass + " " + log.Number + " " + log.Key + " [" + String.Join(", ", log.Parameters) + "]");
                }
                if (power.StartType != startType)
                {
                    startType = power.StartType;
                    Console.WriteLine("Power start type " + startType);
                }
            }
            return 0;
        }
    }
}
