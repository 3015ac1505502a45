/*
 * Collects build messages for one file of a project. The constructor records the file and project
 * and adds the first message, and AddMessage appends more, each kept as a Message with its text,
 * position and type.
 */
using System;
using System.Collections.Generic;

namespace com.ibm.team.foundation.core.data
{
    /// <summary>
    /// The build messages of one file.
    /// </summary>
    public class MessageInfomation
    {
        public enum MessageType
        {
            ERROR,
            WARNING,
            MESSAGE
        }

        /// <summary>
        /// One message, with where it points to in the file.
        /// </summary>
        public class Message
        {
            public String Description { get; set; }
            public int Line { get; set; }
            public int Column { get; set; }
            public MessageType Type { get; set; }
        }

        private readonly List<Message> messages = new List<Message>();

        public MessageInfomation(String fileName, MessageType type, String description, int line, int column, String projectName)
        {
            FileName = fileName;
            ProjectName = projectName;
            // Adding here means a MessageInfomation always holds at least one message.
            AddMessage(description, line, column, type);
        }

        public String FileName { get; private set; }

        public String ProjectName { get; private set; }

        public Message[] Messages
        {
            // ToArray gives a new array on each call, in insertion order; the Message objects
            // inside are the stored ones and stay settable.
            get { return messages.ToArray(); }
        }

        public void AddMessage(String description, int line, int column, MessageType type)
        {
            messages.Add(new Message() { Description = description, Line = line, Column = column, Type = type });
        }
    }
}
