// Stand-in of the robot controller's HMI (the host): the part of its model that the SetupServices plug-in
// calls (messages and dialogs, the log book, the robot's power management), kept in lists that the host shows.
using System;
using System.Collections.Generic;
using BelneVel.KRCModel.LogBook;
using BelneVel.KRCModel.Messages;
using BelneVel.KRCModel.Robot;
using BelneVel.KRCModel.Robot.PowerManagement;

namespace BelneVel.KRCModel
{
    public interface IKRCModel
    {
        MessageList Messages { get; }
        LogList LogBook { get; }
        object GetService(Type serviceType);
    }

    public class HmiModel : IKRCModel
    {
        private readonly HmiRobot robot = new HmiRobot();

        public MessageList Messages { get; } = new MessageList();
        public LogList LogBook { get; } = new LogList();

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(IRobot) ? robot : null;
        }
    }
}

namespace BelneVel.KRCModel.Messages
{
    public delegate void MessageEventHandler(object sender, MessageEventArgs ea);

    public class MessageEventArgs : EventArgs
    {
    }

    public class MessageData
    {
        public enum MessageTypes
        {
            INFORMATION,
            STATE,
            QUITTING,
            QUESTION,
        }

        public MessageData(MessageTypes type, string module, int number, string key, string[] parameters)
        {
            Type = type;
            Module = module;
            Number = number;
            Key = key;
            Parameters = parameters;
        }

        public MessageTypes Type { get; }
        public string Module { get; }
        public int Number { get; }
        public string Key { get; }
        public string[] Parameters { get; }
    }

    public class DialogData : MessageData
    {
        public DialogData(MessageTypes type, string module, int number, string key, string[] answers, string[] parameters)
            : base(type, module, number, key, parameters)
        {
            Answers = answers;
        }

        public string[] Answers { get; }
        public int Answer { get; private set; } = -1;
        public event MessageEventHandler Answered;

        //The host calls this when the operator presses the button with this index
        public void Press(int answer)
        {
            Answer = answer;
            if (Answered != null)
                Answered(this, new MessageEventArgs());
        }
    }

    public class MessageList
    {
        public List<MessageData> Shown { get; } = new List<MessageData>();

        public MessageData CreateMessage(MessageData.MessageTypes type, string module, int number, string database,
            string key, string[] parameters)
        {
            return new MessageData(type, module, number, key, parameters);
        }

        public DialogData CreateDialog(string module, int number, string database, string key, string[] answers)
        {
            return new DialogData(MessageData.MessageTypes.QUESTION, module, number, key, answers, new string[0]);
        }

        public DialogData CreateDialog(MessageData.MessageTypes type, string module, int number, string database,
            string key, string[] answers, bool[] keepOpen, string[] parameters, bool[] additionalButtons, DateTime time)
        {
            return new DialogData(type, module, number, key, answers, parameters);
        }

        public MessageData Add(MessageData message)
        {
            Shown.Add(message);
            return message;
        }
    }
}

namespace BelneVel.KRCModel.LogBook
{
    public class LogData
    {
        public enum LogClasses
        {
            ERROR,
        }

        public enum LogTypes
        {
            EXTERN,
        }

        public LogData(LogClasses logClass, LogTypes logType, string module, uint number, string key, string[] parameters)
        {
            LogClass = logClass;
            LogType = logType;
            Module = module;
            Number = number;
            Key = key;
            Parameters = parameters;
        }

        public LogClasses LogClass { get; }
        public LogTypes LogType { get; }
        public string Module { get; }
        public uint Number { get; }
        public string Key { get; }
        public string[] Parameters { get; }
    }

    public class LogList
    {
        public List<LogData> Entries { get; } = new List<LogData>();

        public LogData CreateLog(LogData.LogClasses logClass, LogData.LogTypes logType, string module, uint number,
            string database, string key, string[] parameters)
        {
            return new LogData(logClass, logType, module, number, key, parameters);
        }

        public void Add(LogData entry)
        {
            Entries.Add(entry);
        }
    }
}

namespace BelneVel.KRCModel.Robot.PowerManagement
{
    public enum PowerStartTypes
    {
        COLD,
        WINDOWS,
    }

    public class PowerManager
    {
        public PowerStartTypes StartType { get; set; } = PowerStartTypes.COLD;
    }
}

namespace BelneVel.KRCModel.Robot
{
    public interface IRobot
    {
        PowerManager PowerManagement { get; }
    }

    public class HmiRobot : IRobot
    {
        public PowerManager PowerManagement { get; } = new PowerManager();
    }
}
