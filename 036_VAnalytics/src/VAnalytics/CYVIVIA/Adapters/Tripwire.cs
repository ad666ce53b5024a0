using System;
using System.Collections.ObjectModel;
using VeldaNia.Common;
using VAnalytics.VaCommon.Shapes;

namespace VAnalytics.CYVIVIA.Adapters
{
    /// <summary>
    /// Edits a trip wire: its two end nodes, name and crossing direction.
    /// </summary>
    public class Tripwire : Adapter<CYVIVIA.Model.Tripwire>
    {
        private string _name;
        private CYVIVIA.Model.TripwireDirectionType _directionType = CYVIVIA.Model.TripwireDirectionType.AllDirections;

        public int id;
        public Guid guid = Guid.NewGuid();

        public ObservableCollection<Ellipse> Nodes { get; } = new ObservableCollection<Ellipse>();

        /// <summary>
        /// A new wire runs from (10,10) to (100,100).
        /// </summary>
        public Tripwire()
        {
            _data = new CYVIVIA.Model.Tripwire { guid = guid };
            Nodes.Add(new Ellipse { X = 10, Y = 10 });
            Nodes.Add(new Ellipse { X = 100, Y = 100 });
        }

        public string Name
        {
            get => _name;
            set => Set(ref _name, value, nameof(Name));
        }

        public CYVIVIA.Model.TripwireDirectionType DirectionType
        {
            get => _directionType;
            set => Set(ref _directionType, value, nameof(DirectionType));
        }

        public override void Apply()
        {
            _data.id = id;
            _data.guid = guid;
            _data.name = Name;
            _data.direction = DirectionType;
            _data.points = Polygon.ToVector(Nodes);
            base.Apply();
        }

        public override void Back()
        {
            id = _data.id;
            guid = _data.guid;
            Name = _data.name;
            DirectionType = _data.direction;
            Polygon.FillNodes(Nodes, _data.points);
            base.Back();
        }
    }
}
