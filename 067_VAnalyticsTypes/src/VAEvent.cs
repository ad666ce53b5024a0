using System;

namespace VAnalytics.Types
{
    /// <summary>
    /// Тип события.
    /// </summary>
    public enum VAEventTypes
    {
        /// <summary>
        /// Пересечение проволоки
        /// </summary>
        TripwireCrossed = 1,
        
        /// <summary>
        /// Попадание объекта в полигон
        /// </summary>
        RegionJoin = 3,
        
        /// <summary>
        /// Уход объекта из полигона
        /// </summary>
        RegionLeave = 4,
        
        /// <summary>
        /// Наличие движения в полигоне
        /// </summary>
        MotionInRegionOn = 5,
        
        /// <summary>
        /// Отсутствие движения в полигоне. Не используются 
        /// </summary>
        MotionInRegionOff = 6,
        
        /// <summary>
        /// Бег
        /// </summary>
        Running = 7,
        
        /// <summary>
        /// Нахождение человека в полигоне
        /// </summary>
        Loitering = 8,
        
        /// <summary>
        /// Начало скопления.
        /// </summary>
        CrowdOn = 9,
        
        
        /// <summary>
        /// Конец скопления.
        /// </summary>
        CrowdOff = 10,
        
        /// <summary>
        /// Проезд на красный автомобиля.
        /// </summary>
        Tailgating = 11,

        /// <summary>
        /// Обнаружен оставленный предмет.
        /// </summary>
        AbandonedObject = 12,
        
        /// <summary>
        /// Появление объекта. !!!
        /// </summary>
        ObjectAppear = 13,
        
        /// <summary>
        /// Исчезновение объекта. !!!
        /// </summary>
        ObjectDisappear = 14,
        
        /// <summary>
        /// Саботаж(Словиль телекамеры)
        /// </summary>
        Sabotage = 15,
        
        /// <summary>
        /// Обнаружено движение.
        /// </summary>
        MotionOn = 16,
        
        /// <summary>
        /// Движение закончено.
        /// </summary>
        MotionOff = 17,
        
        /// <summary>
        /// Перезагрузка.
        /// </summary>
        SceneReset = 18,
        
        /// <summary>
        /// Средняя скорость по рассматриваемому полигону.
        /// </summary>
        Speed = 21
    }

    /// <summary>
    /// Событие видеоаналитики.
    /// </summary>
    public class VAEvent
    {
        /// <summary>
        /// Время обнаружения события.
        /// </summary>
        public DateTime Time { get; }

        /// <summary>
        /// Тип обнаруженного события
        /// </summary>
        public VAEventTypes VaEventType { get; }
        
        /// <summary>
        /// Вероятность события  в пределах 0-1
        /// </summary>
        public double Reliability { get; }

        /// <summary>
        /// Идентификатор объекта.
        /// </summary>
        public Guid ObjectId { get; }

        /// <summary>
        /// Идентификатор правила.
        /// </summary>
        public Guid RuleId { get; }

        /// <summary>
        /// Описание события в PERL формате. 
        /// Если поле пустое, то подобного события нет 
        //  + Формат описания @<ClassID1>:<ObjID1>;@<ClassID2>:<ObjID2>;...
        /// </summary>
        public string Description { get; }
        
        /// <summary>
        /// Время события по НТР
        /// </summary>
        public double Timestamp { get; }
        
        /// <summary>
        /// время попадания кадра в систему видеоаналитики, если видеокамера передает данные по НТР
        /// </summary>
        public double OriginalTimestamp { get; }
        
        /// <summary>
        /// время кадра по данным передающей камеры если видеокамера передает данные по НТР
        /// </summary>
        public double FrameTimestamp { get; }
        
        /// <summary>
        /// Время от начала видеозаписи
        /// </summary>
        public DateTime VideoFileTime { get; }

        /// <summary>
        /// Parameter order differs from property order: time and videoFileTime come last. Both are
        /// DateTime, and the three timestamps are all double, so a swap compiles silently.
        /// Reliability is not clamped to 0-1.
        /// </summary>
        public VAEvent(VAEventTypes vaEventType, double reliability, Guid objectId, Guid ruleId, string description, double timestamp,
            double originTimestamp, double frameTimestamp, DateTime time, DateTime videoFileTime)
        {
            VaEventType = vaEventType;
            Reliability = reliability;
            // Events carry no Id of their own. They refer to an object and a rule through these
            // two Guids.
            ObjectId = objectId;
            RuleId = ruleId;
            Description = description;
            Timestamp = timestamp;
            // The parameter is named originTimestamp but fills OriginalTimestamp.
            OriginalTimestamp = originTimestamp;
            FrameTimestamp = frameTimestamp;
            VideoFileTime = videoFileTime;
            Time = time;
        }

        /// <summary>
        /// Every field is a value type or an immutable string, so a member-for-member copy is
        /// already fully independent.
        /// </summary>
        public VAEvent Clone()
        {
            // Time is passed before VideoFileTime to match the constructor signature.
            return new VAEvent(VaEventType, Reliability, ObjectId, RuleId, Description, Timestamp, OriginalTimestamp, FrameTimestamp, Time, VideoFileTime);
        }
    }
}
