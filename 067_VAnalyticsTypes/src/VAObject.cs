using System;
using System.Linq;

namespace VAnalytics.Types
{
    /// <summary>
    /// Тип обнаруженного объекта 
    /// </summary>
    public enum VAOrigins
    {
        /// <summary>
        /// Неизвестно
        /// </summary>
        Unknown = 0,
        
        /// <summary>
        /// Транспортное средство
        /// </summary>
        Vehicle = 1,
        
        /// <summary>
        /// Человек
        /// </summary>
        Pedestrian = 2,
        
        /// <summary>
        /// Лицо человека
        /// </summary>
        Face = 4,
    }

    /// <summary>
    /// Тип транспортного средства
    /// Work only if TYPEOBJECT_VEHICLE = 1 
    /// </summary>
    public enum VAVehicleType
    {
        /// <summary>
        /// Тип не определен
        /// </summary>
        Unknown = 1,
	
        /// <summary>
        /// Легковой автомобиль
        /// </summary>
        Car = 2,
        
        /// <summary>
        /// Микроавтобус
        /// </summary>
        Van = 4,
        
        /// <summary>
        /// Грузовик
        /// </summary>
        Truck = 8,
        
        /// <summary>
        /// Автобус
        /// </summary>
        Bus = 16,
        
        /// <summary>
        /// Мотоцикл
        /// </summary>
        Bike = 32,

        Tricycle = 64,

        Bigtruck = 128,

        Smalltruck = 256,

        Trailer = 512
    }

    /// <summary>
    /// Половой признак человека.
    /// Worker only if TYPEOBJECT_PEDESTRIAN = 2 or TYPEOBJECT_FACE = 4 
    /// </summary>
    public enum VaGenderType
    {
        /// <summary>
        /// Не определено
        /// </summary>
        Unknown = 0,
        
        /// <summary>
        /// Женский
        /// </summary>
        Female = 1,
        
        /// <summary>
        /// Мужской
        /// </summary>
        Male = 2
    }

    /// <summary>
    /// Says whether a colour is present on the object, not which colour it is.
    /// </summary>
    public enum VAColorTypes
    {
        /// <summary>
        /// Определить цвет невозможно
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Цвет отсутствует на объекте
        /// </summary>
        NotFound = 1,
        
        /// <summary>
        /// Цвет присутствует на объекте
        /// </summary>
        Found = 2
    }
    
    public enum VASizeTypes
    {
        /// <summary>
        /// Определить размер невозможно
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Взрослый
        /// </summary>
        Adult = 1,
        
        /// <summary>
        /// Ребенок
        /// </summary>
        Child = 2
    }

    /// <summary>
    /// A detected object. Scalar fields are fixed after construction. The trajectory and path stay
    /// shared references until Clone is called.
    /// </summary>
    public class VAObject : VAItem
    {
        /// <summary>
        /// Последний индентификатор объекта в пределах человреченого типа
        /// </summary>
        public int Num { get; }
		
        /// <summary>
        /// Цвет объекта. Описание в VAColorTypes
        /// </summary>
        public VAColorTypes VaColorType { get; }

        /// <summary>
        /// Тип объекта. Описание в VAOrigins
        /// </summary>
        public VAOrigins VaOrigin { get; } 
        
        /// <summary>
        /// Тип транспортного средства.
        /// </summary>
        public VAVehicleType VaVehType { get; }
        
        /// <summary>
        /// Пол. 
        /// </summary>
        public VaGenderType VaGenderType { get; }
        
        /// <summary>
        /// Возраст
        /// </summary>
        public int FaceAge { get; }

        public double Probe1 { get; }

        public double Probe2 { get; }

        /// <summary>
        /// Размер объекта
        /// </summary>
        public VASizeTypes VaSizeType { get; }

        /// <summary>
        /// Окончательно обработанная позиция объекта.
        /// </summary>
        public VAPosition Position { get; }
        
		/// <summary>
		/// Прямоугольник ограничений обработанного объекта.
		/// </summary>
        public VARect Rect { get; }
	
        /// <summary>
        /// Первоначальная позиция объекта.
        /// </summary>
        public VAPosition Start { get; }
        
		/// <summary>
        /// Траектория объекта.
        /// </summary>
        public VATrajectory RawTrajectory { get; }

        /// <summary>
        /// Медленная траектория объекта.
        /// </summary>
        public VAPoint[] ObjectPath { get; }

        /// <summary>
        /// No argument is validated. VAVehicleType starts at Unknown = 1, so default(VAVehicleType)
        /// is 0, which is not a named member.
        /// </summary>
        public VAObject(Guid id, int num,
            VAColorTypes vaColorType, VAOrigins vaOrigin, VAVehicleType vaVehicleType, VaGenderType vaGenderType, int faceAge,
            VASizeTypes vaSizeType,
            VAPosition position, VARect rect, VAPosition start,
            VATrajectory rawTrajectory, VAPoint[] objectPath,
            double prob1, double prob2
        )
                :base(id)
        {
            Num = num;

            Position = position;
            Rect = rect;

            VaColorType = vaColorType;
            VaOrigin = vaOrigin;
            VaVehType = vaVehicleType;
            VaGenderType = vaGenderType;
            FaceAge = faceAge;

            VaSizeType = vaSizeType;

            Start = start;
            RawTrajectory = rawTrajectory;
            // Stored by reference, as rawTrajectory is.
            ObjectPath = objectPath;
            Probe1 = prob1;
            Probe2 = prob2;
        }

        /// <summary>
        /// Deep copy that keeps the same Id. Position, Rect and Start are structs and copy by
        /// value, and the trajectory and path arrays are duplicated. Throws if RawTrajectory or
        /// ObjectPath is null.
        /// </summary>
        public VAObject Clone()
        {
            // Arguments must follow the constructor order, in which prob1 and prob2 come last.
            return new VAObject(Id, Num, VaColorType, VaOrigin, VaVehType, VaGenderType, FaceAge,
                VaSizeType, Position, Rect, Start, RawTrajectory.Clone(), ObjectPath.ToArray(), Probe1, Probe2);
        }
    }
}
