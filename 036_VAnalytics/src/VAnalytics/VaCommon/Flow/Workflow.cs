namespace VAnalytics.VaCommon.Flow
{
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;

    using global::VAnalytics.Types;

    using System.IO;

    using System;
    using Garlebex.VaCommon;
    using Player.Interfaces;
    using VeldaNia.Config;

    /// <summary>
    /// Virtual Analytics Workflow
    /// </summary>
    public abstract class Workflow : IDisposable
    {
        /// <summary>
        /// A plain Subject does not replay, so subscribers receive only metadata sent after they
        /// subscribe.
        /// </summary>
        private readonly Subject<VAMetadata> _subjMetadata = new Subject<VAMetadata>();

        // Line width to draw a detected object with
        protected int _objectLineWidth = 0;

        // Line width to draw a ROI with
        protected int _ruleLineWidth = 0;

        /// <summary>
        /// Gets version of the Analytic Library
        /// </summary>
        public abstract Version GetVersion();

        public IObservable<VAMetadata> ObserveMetadata
        {
            get => _subjMetadata;
        }

        /// <summary>
        /// OnNext runs every subscriber synchronously on the caller's thread before this returns.
        /// </summary>
        public void SendMetadata(string id, VAMetadata metadata)
        {
            _subjMetadata.OnNext(metadata);
        }

        /// <summary>
        /// Processes raw frame. Change containg frame structure if needed.
        /// </summary>
        /// <param name="input">input frame</param>
        /// <param name="output">processed frame</param>
        public abstract void NewFrame(IFrame input, out IFrame output, ConvertData cdat);

        /// <summary>
        /// Gets Detection configuration as String
        /// </summary>
        /// <returns>current configuration</returns>
        public abstract string GetConfigAsString();

        /// <summary>
        /// Pass Detection configuration as String to change its config
        /// </summary>
        /// <param name="xml">current configuration</param>
        public abstract bool SetConfigAsString(string xml);

        /// <summary>
        /// Set workflow config
        /// <param name="config">current configuration</param>
        /// </summary>
        public bool SetConfig(VeldaNia.Config.Config config)
        {
            string config_xml = config.ToString();
            // The result of SetConfigAsString is returned unchanged.
            return SetConfigAsString(config_xml);
        }

        /// <summary>
        /// Saves current config to the given file
        /// </summary>
        public bool SaveConfig(string fileName)
        {
            var configStr = GetConfigAsString();
            // A null config means nothing is written and false is returned. An empty string still
            // writes an empty file.
            if (null != configStr)
            {
                // An existing file is overwritten, and StreamWriter defaults to UTF-8 without a
                // BOM.
                StreamWriter sw = new StreamWriter(fileName);
                sw.Write(configStr);
                sw.Close();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads config from the given file
        /// </summary>
        public bool LoadConfig(string fileName)
        {
            FileInfo fi = new FileInfo(fileName);
            // A missing file returns false without touching the current config. Read errors
            // surface as exceptions.
            if (fi.Exists)
            {
                // The encoding is taken from the BOM when there is one, otherwise UTF-8.
                StreamReader sr = new StreamReader(fileName);
                string xml = sr.ReadToEnd();
                sr.Close();
                return SetConfigAsString(xml);
            }
            return false;
        }

        /// <summary>
        /// Gets Behaviour model configuration as String
        /// </summary>
        /// <returns>current configuration</returns>
        public abstract string GetModelAsString();

        /// <summary>
        /// Pass Behaviour model as String to change its patterns model
        /// </summary>
        /// <param name="xml">current configuration</param>
        public abstract bool SetModelAsString(string xml);

        /// <summary>
        /// Save current Behaviour model to the given file
        /// </summary>
        public bool SaveModel(string fileName)
        {
            var modelStr = GetModelAsString();
            // A null model writes nothing and returns false, the same as SaveConfig.
            if (null != modelStr)
            {
                StreamWriter sw = new StreamWriter(fileName);
                sw.Write(modelStr);
                sw.Close();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Load Behaviour model from the given file
        /// </summary>
        public bool LoadModel(string fileName)
        {
            FileInfo fi = new FileInfo(fileName);
            // A missing file returns false and leaves the current model in place.
            if (fi.Exists)
            {
                StreamReader sr = new StreamReader(fileName);
                string xml = sr.ReadToEnd();
                sr.Close();
                return SetModelAsString(xml);
            }
            return false;
        }

        public abstract void Dispose();
    };
}
