/*
 * Supplies default brand-specific behaviours. Each one reports, through SpecificType, the contract
 * interface it implements, so callers can pick it by that type. The wizard processor turns a model
 * into a single face region. The annotate processor passes the title through unchanged. The
 * session processor runs a callback except on lock and unlock.
 */
using Ixnotro.Common.Models;
using VAnalytics.CYVIVIA.Model;
using VeldaNia.Common;
using System;
using System.ServiceProcess;
using System.Windows;

namespace BrandContract
{
    public static partial class DefaultProcessors
    {
        /// <summary>
        /// Builds fresh instances of all four processors on every call.
        /// </summary>
        public static IBrandSpecific[] GetDefaults() => new IBrandSpecific[]
        {
            new SessionChangedProcessor(),
            new FaceDetectorAnnotateProcessor(),
            new ConfigWizardProcessor(),
            new CoreChannelConfigModelProcessor()
        };

        public partial class CoreChannelConfigModelProcessor : ICoreChannelCofigModelProcessor
        {
            public Type SpecificType => typeof(ICoreChannelCofigModelProcessor);
        }

        public class ConfigWizardProcessor : IConfigWizard
        {
            public Type SpecificType => typeof(IConfigWizard);
            /// <summary>
            /// Mutates and returns the same model instance that was passed in.
            /// </summary>
            public ModelOnvif GetFaceModel(ModelOnvif model)
            {
                // Clearing first means the returned model holds only the face region, whatever
                // regions or tripwires it had before.
                model.ruleRegions.Clear();
                model.tripwires.Clear();

                RuleRegionOnvif faceRegion = new RuleRegionOnvif();
                faceRegion.id = 1;
                faceRegion.guid = Guid.NewGuid();
                // TryFindResource returns null for a missing key, so the name becomes null rather
                // than failing.
                faceRegion.name = Application.Current.TryFindResource("FaceDetection")?.ToString();
                // The corners span x from -0.9 to 0.9 and y from -0.9 to 0.1, added in order
                // around the rectangle.
                faceRegion.points.Add(new PointF(-0.9, 0.1));
                faceRegion.points.Add(new PointF(0.9, 0.1));
                faceRegion.points.Add(new PointF(0.9, -0.9));
                faceRegion.points.Add(new PointF(-0.9, -0.9));
                faceRegion.rules.cashDeskRule.enable = 1;
                faceRegion.rules.queueRule.enable = 1;
                faceRegion.rules.abandonedRule.enable = 0;
                faceRegion.rules.runningRule.enable = 0;
                model.ruleRegions.Add(faceRegion);

                return model;
            }
        }

        public class FaceDetectorAnnotateProcessor : IFaceAnnotate
        {
            public Type SpecificType => typeof(IFaceAnnotate);

            public string GetCaption(string title, string postfix)
            {
                // The postfix is ignored, so the caption is always the title unchanged.
                return title;
            }
        }

        public class SessionChangedProcessor : ISessionChanged
        {
            public Type SpecificType => typeof(ISessionChanged);

            public void OnSessionChanged(SessionChangeReason reason, Action act)
            {
                // The callback runs for every reason other than lock and unlock, and a null
                // callback is skipped.
                if (reason != SessionChangeReason.SessionLock && reason != SessionChangeReason.SessionUnlock)
                {
                    if (act != null) act();
                }
            }
        }
    }
}
