/*
 * Plain stand-in for the video management system's plug-in SDK (not served): the plug-in
 * definition that a host creates, the environment it logs and sends messages through, and the
 * configuration of cameras. The cameras are the host's own: each appSettings key
 * "Camera:<id>" of the host's config is a camera with that id, named by its value.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Linq;
using VideoOS.Platform.Background;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;

namespace VideoOS.Platform
{
    public enum EnvironmentType
    {
        Service
    }

    public enum FolderType
    {
        No
    }

    public static class Kind
    {
        public static readonly Guid Server = new Guid("C9BDEF5F-5F3A-4C8C-8B5B-1A7C0E4D0001");
        public static readonly Guid Folder = new Guid("C9BDEF5F-5F3A-4C8C-8B5B-1A7C0E4D0002");
        public static readonly Guid Camera = new Guid("C9BDEF5F-5F3A-4C8C-8B5B-1A7C0E4D0003");
    }

    public class FQID
    {
        public Guid ObjectId { get; set; }
        public Guid Kind { get; set; }
        public FolderType FolderType { get; set; }
    }

    public class Item
    {
        public FQID FQID { get; set; }
        public string Name { get; set; }

        public List<Item> GetChildren()
        {
            // GetChildren always gives an empty list in this stub, unlike the SDK's Item, which
            // returns the item's child items.
            return new List<Item>();
        }
    }

    public abstract class PluginDefinition
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract Image Icon { get; }
        public virtual string VersionString => "1.0";
        public virtual List<BackgroundPlugin> BackgroundPlugins => new List<BackgroundPlugin>();
        public virtual List<ViewItemPlugin> ViewItemPlugins => new List<ViewItemPlugin>();
        public virtual List<SidePanelPlugin> SidePanelPlugins => new List<SidePanelPlugin>();
        public virtual List<WorkSpacePlugin> WorkSpacePlugins => new List<WorkSpacePlugin>();

        public abstract void Init();

        public virtual void Close()
        {
        }
    }

    public class EnvironmentManager
    {
        public static EnvironmentManager Instance { get; } = new EnvironmentManager();

        /// <summary>
        /// The server that the configuration belongs to: this machine.
        /// </summary>
        public FQID MasterSite { get; } = new FQID { ObjectId = Guid.NewGuid(), Kind = Kind.Server, FolderType = FolderType.No };

        public void Log(bool isError, string source, string message)
        {
            // Log only writes a line to the console here, unlike the SDK, which writes to its own
            // log.
            Console.WriteLine("{0:u} {1} {2}: {3}", DateTime.Now, isError ? "ERROR" : "INFO ", source, message);
        }

        /// <summary>
        /// A new alarm is written out; the other messages have no receiver here.
        /// </summary>
        public void SendMessage(Message message)
        {
            var alarm = message.Data as Alarm;
            if (message.MessageId != MessageId.Server.NewAlarmCommand || alarm == null) return;
            var header = alarm.EventHeader;
            var source = header.Source.Name ?? header.Source.FQID.ObjectId.ToString();
            Console.WriteLine("{0:u} ALARM source={1}; type={2}; message={3}; priority={4} ({5}); state={6}; {7}",
                DateTime.Now, source, header.Type, header.Message, header.Priority, header.PriorityName, alarm.StateName, alarm.Description);
        }
    }

    public class Configuration
    {
        public static Configuration Instance { get; } = new Configuration();

        readonly List<Item> cameras;

        Configuration()
        {
            cameras = ConfigurationManager.AppSettings.AllKeys
                .Where(key => key.StartsWith("Camera:", StringComparison.OrdinalIgnoreCase))
                .Select(key => new Item
                {
                    Name = ConfigurationManager.AppSettings[key],
                    FQID = new FQID { ObjectId = Guid.Parse(key.Substring("Camera:".Length)), Kind = Kind.Camera, FolderType = FolderType.No }
                })
                .ToList();
        }

        public Item GetItem(Guid id, Guid kind)
        {
            return GetItemsByKind(kind).FirstOrDefault(item => item.FQID.ObjectId == id);
        }

        /// <summary>
        /// Only the cameras read from appSettings are known here, so any other kind, Kind.Server
        /// and Kind.Folder included, gives an empty list, unlike the SDK, which returns the
        /// configured items of that kind.
        /// </summary>
        public List<Item> GetItemsByKind(Guid kind)
        {
            return cameras.Where(item => item.FQID.Kind == kind).ToList();
        }
    }
}

namespace VideoOS.Platform.Background
{
    public abstract class BackgroundPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract List<EnvironmentType> TargetEnvironments { get; }
        public abstract void Init();
        public abstract void Close();
    }
}

namespace VideoOS.Platform.Data
{
    public class EventSource
    {
        public FQID FQID { get; set; }
        public string Name { get; set; }
    }

    public class EventHeader
    {
        public Guid ID { get; set; }
        public string Class { get; set; }
        public string Type { get; set; }
        public DateTime Timestamp { get; set; }
        public string Message { get; set; }
        public string Name { get; set; }
        public string CustomTag { get; set; }
        public EventSource Source { get; set; }
        public int Priority { get; set; }
        public string PriorityName { get; set; }
    }

    public class Alarm
    {
        public EventHeader EventHeader { get; set; }
        public int State { get; set; }
        public string StateName { get; set; }
        public string Description { get; set; }
    }
}

namespace VideoOS.Platform.Messaging
{
    public static class MessageId
    {
        public static class Server
        {
            public const string NewAlarmCommand = "Server.NewAlarmCommand";
        }
    }

    public class Message
    {
        public Message(string messageId)
        {
            MessageId = messageId;
        }

        public string MessageId { get; private set; }
        public object Data { get; set; }
    }
}
