// Stand-in for the client's SDK (VideoOS.Platform): the message bus, the client's log and its mode.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using VideoOS.Platform.Messaging;
using Message = VideoOS.Platform.Messaging.Message;

namespace VideoOS.Platform
{
    public enum Mode
    {
        ClientLive,
        ClientPlayback,
        ClientSetup
    }

    public class CommunicationMIPException : Exception
    {
        public CommunicationMIPException(string message) : base(message)
        {
        }
    }

    public class EnvironmentManager
    {
        private readonly List<Tuple<MessageReceiver, MessageIdFilter>> _receivers = new List<Tuple<MessageReceiver, MessageIdFilter>>();
        private readonly object _logLock = new object();

        public static EnvironmentManager Instance { get; } = new EnvironmentManager();

        /// <summary>
        /// Set by the client.
        /// </summary>
        public bool SmartClientInOfflineMode { get; set; }

        /// <summary>
        /// Host: the folder of the client's stores (property files) and its log, set before any plug-in runs.
        /// </summary>
        public string StoreFolder { get; set; }

        /// <summary>
        /// Returns the token that UnRegisterReceiver takes.
        /// </summary>
        public object RegisterReceiver(MessageReceiver handler, MessageIdFilter filter)
        {
            Tuple<MessageReceiver, MessageIdFilter> token = Tuple.Create(handler, filter);
            lock (_receivers)
            {
                _receivers.Add(token);
            }
            return token;
        }

        public void UnRegisterReceiver(object token)
        {
            lock (_receivers)
            {
                _receivers.Remove(token as Tuple<MessageReceiver, MessageIdFilter>);
            }
        }

        /// <summary>
        /// Calls every receiver whose filter has the message's id, on this thread.
        /// </summary>
        public void SendMessage(Message message, FQID destination = null, FQID sender = null)
        {
            List<Tuple<MessageReceiver, MessageIdFilter>> matching;
            lock (_receivers)
            {
                matching = _receivers.FindAll(r => r.Item2.MessageId == message.MessageId);
            }
            foreach (Tuple<MessageReceiver, MessageIdFilter> receiver in matching)
            {
                receiver.Item1(message, destination, sender);
            }
        }

        /// <summary>
        /// As SendMessage, on a pool thread.
        /// </summary>
        public void PostMessage(Message message, FQID destination = null)
        {
            ThreadPool.QueueUserWorkItem(state => SendMessage(message, destination, null));
        }

        /// <summary>
        /// Appends a line to Client.log in the store folder.
        /// </summary>
        public void Log(bool error, string source, string text)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + (error ? " ERROR " : " INFO ") + source + ": " + text + "\r\n";
            lock (_logLock)
            {
                File.AppendAllText(Path.Combine(StoreFolder, "Client.log"), line);
            }
        }

        public void ExceptionDialog(string source, Exception exception)
        {
            Log(true, source, exception.ToString());
            MessageBox.Show(exception.Message, source, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
