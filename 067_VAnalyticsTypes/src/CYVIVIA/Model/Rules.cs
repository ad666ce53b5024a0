using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using VeldaNia.Common;

namespace VAnalytics.CYVIVIA.Model
{
    /// <summary>
    /// The rules the engine checks inside one region. Flags are 0 or 1; times are in
    /// milliseconds.
    /// </summary>
    public class Rules : IXmlSerializable, ICloneable
    {
        public AbandonedRule abandonedRule = new AbandonedRule();
        public CashDeskRule cashDeskRule = new CashDeskRule();
        public LoiteringRule loiteringRule = new LoiteringRule();
        public QueueRule queueRule = new QueueRule();
        public RunningRule runningRule = new RunningRule();

        public object Clone()
        {
            return new Rules
            {
                abandonedRule = (AbandonedRule)abandonedRule.Clone(),
                cashDeskRule = (CashDeskRule)cashDeskRule.Clone(),
                loiteringRule = (LoiteringRule)loiteringRule.Clone(),
                queueRule = (QueueRule)queueRule.Clone(),
                runningRule = (RunningRule)runningRule.Clone()
            };
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml( XmlReader reader )
        {
            XmlUtils.Read( reader, abandonedRule, "abandoned_rule" );
            XmlUtils.Read( reader, cashDeskRule, "cash_desk_rule" );
            XmlUtils.Read( reader, loiteringRule, "loitering_rule" );
            XmlUtils.Read( reader, queueRule, "queue_rule" );
            XmlUtils.Read( reader, runningRule, "running_rule" );
        }

        public void WriteXml( XmlWriter writer )
        {
            XmlUtils.Write( writer, abandonedRule, "abandoned_rule" );
            XmlUtils.Write( writer, cashDeskRule, "cash_desk_rule" );
            XmlUtils.Write( writer, loiteringRule, "loitering_rule" );
            XmlUtils.Write( writer, queueRule, "queue_rule" );
            XmlUtils.Write( writer, runningRule, "running_rule" );
        }
    }

    public abstract class RuleBase : IXmlSerializable, ICloneable
    {
        public int enable;

        public object Clone()
        {
            return MemberwiseClone();
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public virtual void ReadXml( XmlReader reader )
        {
            enable = XmlUtils.ReadInt( reader, "enable" );
        }

        public virtual void WriteXml( XmlWriter writer )
        {
            XmlUtils.Write( writer, enable, "enable" );
        }
    }

    public class AbandonedRule : RuleBase
    {
    }

    public class CashDeskRule : RuleBase
    {
    }

    public class LoiteringRule : RuleBase
    {
        public double radius;
        public double time;

        public override void ReadXml( XmlReader reader )
        {
            base.ReadXml( reader );
            radius = XmlUtils.ReadDouble( reader, "radius" );
            time = XmlUtils.ReadDouble( reader, "time" );
        }

        public override void WriteXml( XmlWriter writer )
        {
            base.WriteXml( writer );
            XmlUtils.Write( writer, radius, "radius" );
            XmlUtils.Write( writer, time, "time" );
        }
    }

    public class QueueRule : RuleBase
    {
        public int crowdEnable;
        public int crowdSizeMin;
        public double timeTriggerCrowd;

        public override void ReadXml( XmlReader reader )
        {
            base.ReadXml( reader );
            crowdEnable = XmlUtils.ReadInt( reader, "crowd_enable" );
            crowdSizeMin = XmlUtils.ReadInt( reader, "crowd_size_min" );
            timeTriggerCrowd = XmlUtils.ReadDouble( reader, "time_trigger_crowd" );
        }

        public override void WriteXml( XmlWriter writer )
        {
            base.WriteXml( writer );
            XmlUtils.Write( writer, crowdEnable, "crowd_enable" );
            XmlUtils.Write( writer, crowdSizeMin, "crowd_size_min" );
            XmlUtils.Write( writer, timeTriggerCrowd, "time_trigger_crowd" );
        }
    }

    public class RunningRule : RuleBase
    {
        public double speed;
        public double time;

        public override void ReadXml( XmlReader reader )
        {
            base.ReadXml( reader );
            speed = XmlUtils.ReadDouble( reader, "speed" );
            time = XmlUtils.ReadDouble( reader, "time" );
        }

        public override void WriteXml( XmlWriter writer )
        {
            base.WriteXml( writer );
            XmlUtils.Write( writer, speed, "speed" );
            XmlUtils.Write( writer, time, "time" );
        }
    }
}
