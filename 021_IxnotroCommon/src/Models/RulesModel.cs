/*
 * Holds the settings of five analytics rules, each a RuleModel subclass with an Enable flag plus
 * its own parameters. The constructor creates every rule disabled, with the queue rule's crowd
 * check on and both crowd numbers at 10. GetDefault starts from that state and overrides selected
 * fields. The nested rule objects exist as soon as the constructor has run, and the nested
 * initializers in GetDefault depend on that.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract, Serializable]
    public class RulesModel
    {
        [DataMember] public CashDeskRuleModel CashDeskRule { get; set; }
        [DataMember] public QueueRuleModel QueueRule { get; set; }
        [DataMember] public AbandonedRuleModel AbandonedRule { get; set; }
        [DataMember] public LoiteringRuleModel LoiteringRule { get; set; }
        [DataMember] public RunningRuleModel RunningRule { get; set; }
        
        /// <summary>
        /// The nested initializers assign into the objects the constructor already created rather
        /// than replacing them, so unlisted fields keep their constructor values. CashDeskRule
        /// stays disabled, LoiteringRule.Radius stays 0, and QueueRule ends with Enable true, crowd
        /// on, CrowdSizeMin 10 and TimeTriggerCrowd 10.
        /// </summary>
        public static RulesModel GetDefault()
        {
            var rm = new RulesModel
            {
                AbandonedRule =
                {
                    Enable = false
                },
                LoiteringRule =
                {
                    Enable = true,
                    Time = 10
                },
                QueueRule =
                {
                    Enable = true,
                    CrowdEnable = true,
                    CrowdSizeMin = 10,
                    TimeTriggerCrowd = 10
                },
                RunningRule =
                {
                    Enable = false,
                    Speed = 1.5,
                    Time = 1
                }
            };
            rm.QueueRule.Enable = true;
            return rm;
        }

        /// <summary>
        /// Argument order matters. QueueRuleModel takes enable, crowdEnable, crowdSize,
        /// timeTrigger; LoiteringRuleModel takes time then radius; RunningRuleModel takes time then
        /// speed.
        /// </summary>
        public RulesModel()
        {
            CashDeskRule = new CashDeskRuleModel(false);
            QueueRule = new QueueRuleModel(false, true, 10, 10);
            AbandonedRule = new AbandonedRuleModel(false);
            LoiteringRule = new LoiteringRuleModel(false, 0, 0);
            RunningRule = new RunningRuleModel(false, 0, 0);
        }

        /// <summary>
        /// Base of all five rule settings; only the Enable flag lives here.
        /// </summary>
        [DataContract, Serializable, KnownType(typeof(CashDeskRuleModel))]
        public abstract class RuleModel
        {
            public RuleModel()
            {
                
            }

            public RuleModel(bool enable)
            {
                Enable = enable;
            }
            [DataMember]
            public bool Enable { get; set; }
        }

        [DataContract, Serializable]
        public class CashDeskRuleModel : RuleModel
        {
            public CashDeskRuleModel(bool enable):base(enable)
            {
                
            }

            public CashDeskRuleModel()
            {
                
            }
        }


        /// <summary>
        /// Carries a DataContract like its siblings, and its crowd fields are data members.
        /// </summary>
        [DataContract, Serializable]
        public class QueueRuleModel : RuleModel
        {

            /// <summary>
            /// crowdSize feeds CrowdSizeMin and timeTrigger feeds TimeTriggerCrowd.
            /// </summary>
            public QueueRuleModel(bool enable, bool crowdEnable, int crowdSize, double timeTrigger) : base(enable)
            {
                CrowdEnable = crowdEnable;
                CrowdSizeMin = crowdSize;
                TimeTriggerCrowd = timeTrigger;
            }

            /// <summary>
            /// Leaves Enable and CrowdEnable false and both numbers at zero, unlike the queue rule
            /// RulesModel's constructor creates.
            /// </summary>
            public QueueRuleModel()
            {
                
            }

            [DataMember] public bool CrowdEnable { get; set; }
            [DataMember] public int CrowdSizeMin { get; set; }
            [DataMember] public double TimeTriggerCrowd { get; set; }
        }

        [DataContract, Serializable]
        public class AbandonedRuleModel : RuleModel
        {
            public AbandonedRuleModel(bool enable) : base(enable)
            {
                
            }

            public AbandonedRuleModel()
            {
                
            }
        }

        [DataContract, Serializable]
        public class LoiteringRuleModel : RuleModel
        {
            /// <summary>
            /// Time and Radius are data members.
            /// </summary>
            public LoiteringRuleModel(bool enable, double time, double radius) : base(enable)
            {
                Time = time;
                Radius = radius;
            }

            public LoiteringRuleModel()
            {
                
            }
            /// <summary>
            /// Seconds are not enforced anywhere shown; GetDefault sets Time to 10 and leaves
            /// Radius at 0.
            /// </summary>
            [DataMember] public double Time { get; set; }
            [DataMember] public double Radius { get; set; }
        }

        [DataContract, Serializable]
        public class RunningRuleModel : RuleModel
        {
            /// <summary>
            /// Time and Speed are data members.
            /// </summary>
            public RunningRuleModel(bool enable, double time, double speed) : base(enable)
            {
                Time = time;
                Speed = speed;
            }

            public RunningRuleModel()
            {
                
            }
            /// <summary>
            /// GetDefault sets Time to 1 and Speed to 1.5 but keeps the rule disabled.
            /// </summary>
            [DataMember] public double Time { get; set; }
            [DataMember] public double Speed { get; set; }
        }
    }
}
