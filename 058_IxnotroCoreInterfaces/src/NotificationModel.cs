/*
 * Base notification holding an id, a title, commands, and optional streams of message text and
 * progress. Subclasses set these in their constructors or in an override of FillObservable, which
 * receives an engine. The base FillObservable does nothing.
 */
using System;

using UtilsCommon;

namespace Ixnotro.Core.Interfaces
{
    public class NotificationModel
    {
        public Id<NotificationModel> Id { get; }
        public string Title { get; }

        public IObservable<string[]> Data { get; protected set; }
        public IObservable<Common.Types.ProgressModel> Progress { get; protected set; }
        public CommandModel[] Commands { get; protected set; }

        public NotificationModel(Id<NotificationModel> id, string title)
        {
            Id = id;
            Title = title;
        }

        public virtual void FillObservable(ILorvetiaEngine service) { }
    }
}
