using System;

namespace contentStar
{
    /// <summary>
    /// The tool's output pane, written to the console
    /// </summary>
    public static class OutputWindow
    {
        public enum MessageType
        {
            ERROR
        }

        /// <summary>
        /// Writes a message with its type
        /// </summary>
        /// <param name="message">Message to write</param>
        /// <param name="type">Type of message</param>
        /// <param name="newLine">True to end the line after the message</param>
        public static void appendOutput(string message, MessageType type, bool newLine)
        {
            Console.Write(type + ": " + message);
            if (newLine)
            {
                Console.WriteLine();
            }
        }
    } // OutputWindow
}
