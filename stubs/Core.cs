// Stand-in of the host tool's API (exceptions and messages): not the host tool itself.
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Core.Exceptions
{
    public class BaseException : Exception
    {
        public BaseException(string message) : base(message)
        {
        }
    }
}

namespace torneTec.SystemDesk.Core
{
    public static class MessageForwarder
    {
        /// <summary>
        /// Encodes a link to the entity under the key.
        /// </summary>
        public static string EncodeParameterLinkInfo(string key, IEntityId entity)
        {
            return key + ":" + entity.Id;
        }
    }
}

namespace torneTec.SystemDesk.Core.Messages
{
    public enum DialogFormat
    {
        ToString,
        RichText
    }

    /// <summary>
    /// Base of the info and error messages.
    /// </summary>
    public abstract class Message
    {
        private readonly string kind;
        private readonly List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

        protected Message(string kind)
        {
            this.kind = kind;
        }

        public string ModuleName { get; set; }
        public int MainModuleNumber { get; set; }
        public int SubModuleNumber { get; set; }
        public int MessageCode { get; set; }
        public DialogFormat DialogFormat { get; set; }

        public void AddParameter(string text, string link)
        {
            parameters.Add(new KeyValuePair<string, string>(text, link));
        }

        /// <summary>
        /// Kind, numbers, module and class, then the parameters: with their links for RichText,
        /// the text alone for ToString.
        /// </summary>
        public string Text
        {
            get
            {
                return string.Format("{0} {1}-{2}-{3} {4} {5}", kind, MainModuleNumber, SubModuleNumber, MessageCode, ModuleName, GetType().Name)
                    + string.Concat(parameters.Select(p => DialogFormat == DialogFormat.RichText ? " " + p.Key + " [" + p.Value + "]" : " " + p.Key));
            }
        }
    }

    public class InfoMessage : Message
    {
        public InfoMessage() : base("Info")
        {
        }
    }

    public class ErrorMessage : Message
    {
        public ErrorMessage() : base("Error")
        {
        }
    }
}

namespace torneTec.SystemDesk.Libraries.BSWPluginBase
{
    using torneTec.SystemDesk.Core.Messages;

    public enum PluginMessageMode
    {
        Interactive,
        Start
    }

    /// <summary>
    /// Stand-in of the host's message view: a message's text goes to standard output when the
    /// plug-in runs interactive, to standard error otherwise.
    /// </summary>
    public class MessageWrapper
    {
        private readonly bool runsInteractive;

        public MessageWrapper(bool runsInteractive)
        {
            this.runsInteractive = runsInteractive;
        }

        public void Submit(Message message)
        {
            (runsInteractive ? Console.Out : Console.Error).WriteLine(message.Text);
        }
    }
}
