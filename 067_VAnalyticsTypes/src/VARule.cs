using System;
using System.Linq;

namespace VAnalytics.Types
{
    /// <summary>
    /// A detection rule with its counters. default(RuleTypes) is TrackingObjects.
    /// </summary>
    public class VARule : VAItem
    {
	    /// <summary>
        /// Тип правила обнаружения событий. 
	    /// Identical to VARuleDescriptionEx::enumVARuleTypes (VADefs.h) 
	    /// </summary>
        public enum RuleTypes
        {
            /// <summary>
            /// The scene rule that only tracks objects; it has no counter of its own.
            /// </summary>
            TrackingObjects = 0,

            /// <summary>
            /// Открытое правило - пересечение линии
            /// </summary>
            Tripwire = 1,

            Count = 2,
            
            /// <summary>
            /// Замкнутое правило – очередь
            /// </summary>
            Queue = 3,
            
            /// <summary>
            /// Замкнутое правило - кассовая зона
            /// </summary>
            CashDesk = 4	
        }
        
        public string Name { get; }
	    
        /// <summary>
        /// Тип правила
        /// + Open
        /// + Close
        /// </summary>
        public RuleTypes RuleType { get; }
        
        /// <summary>
        /// Счетчик по открытому правилу.
        /// По замкнутому количество объектов, находящихся в области обнаружения объектов
        /// </summary>
        public int Counter { get; }
        
        /// <summary>
        /// Собственный счетчик правила.
        /// Для 1-го счетчика значение совпадает со значением Counter.
        /// Присутствует только у правил типа RULETYPE_QUEUE и RULETYPE_QUEUE2_EX.
        /// Для этих правил значение равняется количеству объктов, у которых класс hOrigin 
	    /// соответствует правилу: привило 1 - TYPEOBJECT_FACE, правило 2 - TYPEOBJECT_PEDESTRIAN
        /// </summary>
        public int IncomingCount { get; }
        
        /// <summary>
        /// Гистограмма количества объектов по правилу (по времени) 
        /// </summary>
        public double[] CounterHistogram { get; }
        
        /// <summary>
        /// Шаг гистограммы в секундах
        /// </summary>
        public double HistogramStep { get; }
        
        public IntPtr HistogramSize { get; }
        
        /// <summary>
        /// Интенсивность движения в данном правиле 
        /// </summary>
        public int IsMotion { get; }
        
        /// <summary>
        /// Интенсивность стоянки в данном правиле
        /// </summary>
        public int IsCrowd { get; }
	    
        /// <summary>
        /// Указатель на массив точек, образующих замкнутую ломанную линию(полигон) в правилах типа RULETYPE_QUEUE, RULETYPE_QUEUE2_EX и RULETYPE_CASHDESK
        /// </summary>
        public VAPoint[] Points { get; }
        
        /// <summary>
        /// Кол-во пикселей в гистограмме 
        /// </summary>
        public int[] LifetimeHistogram { get; }

        /// <summary>
        /// Arrays are stored by reference, with no copying and no null checks.
        /// </summary>
        public VARule(Guid id, string name, RuleTypes ruleType, int counter, int incomingCount, double[] counterHistogram,
            double histogramStep, VAPoint[] points, int[] lifetimeHistogram)
                :base(id)
        {
            Name = name;
            RuleType = ruleType;
            Counter = counter;
            IncomingCount = incomingCount;
            CounterHistogram = counterHistogram;
            HistogramStep = histogramStep;
            Points = points;
            LifetimeHistogram = lifetimeHistogram;
        }

        /// <summary>
        /// Duplicates the histogram and polygon arrays so the copy shares no mutable state. Name is
        /// an immutable string and can be shared. Throws ArgumentNullException if any of the three
        /// arrays is null.
        /// </summary>
        public VARule Clone()
        {
            return new VARule(Id, Name, RuleType, Counter, IncomingCount, CounterHistogram.ToArray(), HistogramStep,
                Points.ToArray(), LifetimeHistogram.ToArray());
        }
    }
}
