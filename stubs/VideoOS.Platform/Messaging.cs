// Stand-in for the client's SDK (VideoOS.Platform): messages, their ids, filters and data classes.
using System;

namespace VideoOS.Platform.Messaging
{
    /// <summary>
    /// Handles a message; the return value goes back to the sender (unused here).
    /// </summary>
    public delegate object MessageReceiver(Message message, FQID destination, FQID sender);

    public class Message
    {
        public Message(string messageId, object data)
        {
            MessageId = messageId;
            Data = data;
        }

        public string MessageId { get; private set; }

        public object Data { get; private set; }
    }

    /// <summary>
    /// Matches the messages with one id.
    /// </summary>
    public class MessageIdFilter
    {
        public MessageIdFilter(string messageId)
        {
            MessageId = messageId;
        }

        public string MessageId { get; private set; }
    }

    /// <summary>
    /// Messages with this id for a window; there is one window, so the id decides.
    /// </summary>
    public class WindowFilter : MessageIdFilter
    {
        public WindowFilter(string messageId, Client.WindowInformation window) : base(messageId)
        {
        }
    }

    /// <summary>
    /// Messages with this id from the playback controller of a window; there is one, so the id decides.
    /// </summary>
    public class PlaybackControllerFilter : MessageIdFilter
    {
        public PlaybackControllerFilter(string messageId, Client.WindowInformation window) : base(messageId)
        {
        }
    }

    public static class MessageId
    {
        public static class System
        {
            public const string ModeChangedIndication = "System.ModeChangedIndication";
        }

        public static class SmartClient
        {
            public const string ThemeChangedIndication = "SmartClient.ThemeChangedIndication";
            public const string PlaybackIndication = "SmartClient.PlaybackIndication";
            public const string PlaybackCurrentTimeIndication = "SmartClient.PlaybackCurrentTimeIndication";
            public const string PlaybackCommand = "SmartClient.PlaybackCommand";
            public const string PlaybackDeviceInformation = "SmartClient.PlaybackDeviceInformation";
            public const string SelectedCameraChangedIndication = "SmartClient.SelectedCameraChangedIndication";
            public const string SetCameraInViewCommand = "SmartClient.SetCameraInViewCommand";
            public const string SmartClientMessageCommand = "SmartClient.SmartClientMessageCommand";
        }
    }

    public class DriverCommandData
    {
        public string Command { get; set; }
        public string Parameter { get; set; }
        public object SyncObject { get; set; }
    }

    public class DriverResponseData
    {
        public object SyncObject { get; set; }
        public bool Success { get; set; }
        public string Response { get; set; }
    }

    public class PlaybackCommandData
    {
        public string Command { get; set; }
        public DateTime DateTime { get; set; }
    }

    public class PlaybackTimeInformationData
    {
        public FQID Item { get; set; }
        public DateTime CurrentTime { get; set; }
        public DateTime NextTime { get; set; }
        public DateTime PreviousTime { get; set; }
    }

    public enum SmartClientMessageDataType
    {
        Warning,
        Important
    }

    public class SmartClientMessageData
    {
        public object MessageId { get; set; }
        public string Message { get; set; }
        public bool IsClosable { get; set; }
        public SmartClientMessageDataType MessageType { get; set; }
    }
}
