// Stand-in of the robot controller's HMI (the host): the plug-in base class, its command map and attributes,
// with the host's calls that connect a plug-in to the model and run its commands by number.
using System;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Commands;

namespace BelneVel.KRCModel.Commands
{
    public delegate void CommandHandler(object[] args);

    public class CommandItem
    {
        public CommandItem(Int16 number, CommandHandler handler)
        {
            Number = number;
            Handler = handler;
        }

        public Int16 Number { get; }
        public CommandHandler Handler { get; }
    }
}

namespace BelneVel.PlugIn
{
    public enum PlugInRole
    {
        External,
    }

    public enum PlugInLoadingType
    {
        OnDemand,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PlugInQualityAttribute : Attribute
    {
        public PlugInQualityAttribute(PlugInRole role)
        {
            Role = role;
        }

        public PlugInRole Role { get; }
        public PlugInLoadingType LoadingType { get; set; }
        public bool CanUnLoad { get; set; }
    }

    public abstract class PlugInService
    {
        protected IKRCModel krcModel;
        private CommandItem[] commandMap = new CommandItem[0];

        protected void SetCommandMap(CommandItem[] commands)
        {
            commandMap = commands;
        }

        protected virtual void OnConnection()
        {
        }

        public void Connect(IKRCModel model)
        {
            krcModel = model;
            OnConnection();
        }

        //Runs the command with this number; false when the plug-in has none
        public bool RunCommand(Int16 number, params object[] args)
        {
            foreach (CommandItem item in commandMap)
            {
                if (item.Number == number)
                {
                    item.Handler(args);
                    return true;
                }
            }
            return false;
        }
    }
}
