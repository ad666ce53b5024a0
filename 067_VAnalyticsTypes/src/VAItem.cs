using System;

namespace VAnalytics.Types
{
    /// <summary>
    /// Базовый объект из которого наследуются остальные метаданные
    /// </summary>
    public class VAItem
    {
        /// <summary>
        /// Идентификатор в формате GUID
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// The id is stored as given and Guid.Empty is accepted.
        /// </summary>
        public VAItem(Guid id)
        {
            Id = id;
        }
    }
}
