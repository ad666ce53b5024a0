/*
 * Checks a remote XML manifest for a newer version and starts downloading the update it names. The
 * constructor picks the manifest element name from the machine's architecture and joins base URI
 * and postfix into the manifest address. GetRemoteData parses the manifest on a new thread and
 * emits exactly one value: the update when its version is newer than the given one, otherwise
 * null. StartUpdate reads the manifest again on the calling thread and passes the update's Url to
 * UpdaterJob, whose progress stream it returns.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Xml;
using System.Collections.Generic;
using Loggers;


namespace Updater
{
    public class AutoUpdater
    {
        public string Postfix { get; }
        public string BaseUpdateUri { get; }

        readonly string
            UpdateUri;

        const string NewsTag = "News";
        string VersionTag { get; }

        /// <summary>
        /// Result of parsing one manifest: the last version element found, if any, plus every news
        /// element in document order.
        /// </summary>
        public class Remote
        {
            public Update Updates { get; set; }
            public List<RemoteNews> RemoteNews { get; } = new List<RemoteNews>();
        }

        public AutoUpdater(string baseUri, string postfix)
        {
            // PROCESSOR_ARCHITEW6432 is set for a 32-bit process on 64-bit Windows, so a 64-bit OS
            // reads the "Version64" element even when this process is 32-bit.
            var is64Bit = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE") == "AMD64"
                          || Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432") == "AMD64";
            VersionTag = is64Bit ? "Version64" : "Version";
            Postfix = postfix;
            BaseUpdateUri = baseUri;
            // Plain concatenation with no separator added: base "A/" and postfix "b.xml" give
            // "A/b.xml".
            UpdateUri = BaseUpdateUri + postfix;
        }

        public IObservable<Update> GetRemoteData(Version currentVer)
        {
            return RunInternalUpdater(currentVer, UpdateUri, ParseRemoteXml);
        }

        /// <summary>
        /// Базовый метод для проверки и получения инфо об обновлении
        /// </summary>
        IObservable<Update> RunInternalUpdater(Version currentVer, string uri, Func<string, Remote> act)
        {
            // A one-item replay buffer keeps the value pushed from the worker thread even if the
            // subscriber attaches later; Take(1) then completes the returned sequence after that
            // value.
            var subj = new ReplaySubject<Update>(1);
            Scheduler.Schedule(new NewThreadScheduler(), () =>
            {
                try
                {
                    var remote = act.Invoke(uri);

                    if (remote.Updates != null)
                    {
                        // Example: a remote "1.3" against current 1.2.0 emits the update, while
                        // "1.2.0" against 1.2.0 emits null; a malformed version string throws and
                        // is handled by the catch below.
                        if (new Version(remote.Updates.Version) <= currentVer)
                        {
                            subj.OnNext(null);
                        }
                        else
                        {
                            subj.OnNext(remote.Updates);
                        }
                    }
                    else
                    {
                        // Updates is null on this path, so a manifest with no matching version
                        // element also yields null.
                        subj.OnNext(remote.Updates);
                    }
                }
                catch (Exception exception)
                {
                    exception.Log();
                    subj.OnNext(null);
                }
            });

            return subj.Take(1);
        }

        public RemoteNews GetPriorityNews()
        {
            return null;
        }

        /// <summary>
        /// Runs on the caller's thread and returns null when loading fails or the manifest has no
        /// matching version element.
        /// </summary>
        public Update GetUpdate()
        {
            return ParseRemoteXml(UpdateUri).Updates;
        }

        Remote ParseLocalXml(string url)
        {
            var result = new Remote();
            try
            {
                var vdoc = new XmlDocument();
                vdoc.Load(url);
                foreach (XmlNode elt in vdoc.DocumentElement.ChildNodes)
                {
                    if (elt.Name == VersionTag)
                    {
                        result.Updates = new LocalUpdate(elt);
                    }
                    if (elt.Name == NewsTag)
                    {
                        result.RemoteNews.Add(new RemoteNews(elt));
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Any failure, whether loading the document or reading an attribute in an element's
        /// constructor, is swallowed, so the caller gets whatever was parsed before it; when
        /// several version elements appear, the last one wins.
        /// </summary>
        Remote ParseRemoteXml(string xmlUri)
        {
            var result = new Remote();
            try
            {
                var vdoc = new XmlDocument();
                vdoc.Load(xmlUri);
                foreach (XmlNode elt in vdoc.DocumentElement.ChildNodes)
                {
                    if (elt.Name == VersionTag)
                    {
                        result.Updates = new RemoteUpdate(elt);
                    }
                    if (elt.Name == NewsTag)
                    {
                        result.RemoteNews.Add(new RemoteNews(elt));
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// ReactiveX метод для обновлений
        /// </summary>
        public IObservable<UpdaterRet> StartUpdate()
        {
            // When GetUpdate returns null, reading Url throws here, synchronously, before any
            // stream is returned.
            return UpdaterJob.StartUpdate(GetUpdate().Url);
        }
    }
}
