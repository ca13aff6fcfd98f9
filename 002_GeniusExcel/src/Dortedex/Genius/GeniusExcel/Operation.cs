using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GeniusExcel.Core.ExcelASMX;

namespace Dortedex.Genius.GeniusExcel
{
    /// <summary>
    /// One web method of a service: a worksheet function, or a query when it returns a DataSet.
    /// </summary>
    [DataContract]
    public class Operation
    {
        private string status;
        private SortedDictionary<int, InputParameter> inputParameters;
        private SortedDictionary<int, Column> columns;

        public Operation(string serverID, string serviceID, string id, string name, string description, string dataType, bool useCache, int cacheDuration)
        {
            ServerID = serverID;
            ServiceID = serviceID;
            ID = id;
            Name = name;
            Description = description;
            DataType = dataType;
            IsCached = useCache;
            CacheDuration = cacheDuration;
            ExpirationTime = string.Empty;
            status = "New";
        }

        [DataMember]
        public string ServerID { get; set; }

        [DataMember]
        public string ServiceID { get; set; }

        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// The .NET type name of the result, such as System.Double or System.Data.DataSet.
        /// </summary>
        [DataMember]
        public string DataType { get; set; }

        public OperationType OperationType
        {
            get
            {
                return DataType != null && DataType.EndsWith("DataSet") ? OperationType.Query : OperationType.Function;
            }
        }

        [DataMember]
        public bool IsCached { get; set; }

        /// <summary>
        /// Seconds a result is kept; -1 keeps it permanently.
        /// </summary>
        [DataMember]
        public int CacheDuration { get; set; }

        /// <summary>
        /// A time of day ("HH:mm") at which cached results expire, or empty.
        /// </summary>
        [DataMember]
        public string ExpirationTime { get; set; }

        [DataMember]
        public bool CachePastDatesOnly { get; set; }

        /// <summary>
        /// When the server last invalidated this operation's results, in UTC.
        /// </summary>
        [DataMember]
        public DateTime? LastInvalidated { get; set; }

        public DateTime? LastInvalidatedLocal
        {
            get { return LastInvalidated.HasValue ? LastInvalidated.Value.ToLocalTime() : (DateTime?)null; }
        }

        public string Key
        {
            get { return ServerID + "." + ServiceID + "." + Name; }
        }

        public string Status
        {
            get { return status; }
        }

        [DataMember]
        public SortedDictionary<int, InputParameter> InputParameters
        {
            get { if (inputParameters == null) { inputParameters = new SortedDictionary<int, InputParameter>(); } return inputParameters; }
            set { inputParameters = value; }
        }

        /// <summary>
        /// Result columns of a query, keyed by ordinal.
        /// </summary>
        [DataMember]
        public SortedDictionary<int, Column> Columns
        {
            get { if (columns == null) { columns = new SortedDictionary<int, Column>(); } return columns; }
            set { columns = value; }
        }

        private void AddStatus(string stat)
        {
            status = string.IsNullOrEmpty(status) ? stat : status + Environment.NewLine + stat;
        }

        /// <summary>
        /// Takes what the server says of the operation; the user's own cache settings
        /// (ExpirationTime, CachePastDatesOnly) stay. Returns true when anything changed, with a
        /// status line for each change.
        /// </summary>
        public bool Update(Operation operation)
        {
            status = string.Empty;

            if (!object.Equals(ID, operation.ID))
            {
                ID = operation.ID;
                AddStatus("ID changed");
            }
            if (!object.Equals(Description, operation.Description))
            {
                Description = operation.Description;
                AddStatus("Description changed");
            }
            if (!object.Equals(DataType, operation.DataType))
            {
                DataType = operation.DataType;
                AddStatus("Data type changed");
            }
            if (IsCached != operation.IsCached || CacheDuration != operation.CacheDuration)
            {
                IsCached = operation.IsCached;
                CacheDuration = operation.CacheDuration;
                AddStatus("Cache settings changed");
            }
            if (!SameItems(InputParameters, operation.InputParameters))
            {
                InputParameters = operation.InputParameters;
                AddStatus("Input parameters changed");
            }
            if (!SameItems(Columns, operation.Columns))
            {
                Columns = operation.Columns;
                AddStatus("Columns changed");
            }

            return status.Length > 0;
        }

        /// <summary>
        /// Takes an invalidation of this operation's results when it is newer than the last one
        /// known; returns whether it was taken.
        /// </summary>
        public bool ProcessCacheInvalidation(CacheInvalidation invalidation)
        {
            DateTime invalidated = invalidation.InvalidationDate.ToUniversalTime();
            if (LastInvalidated.HasValue && invalidated <= LastInvalidated.Value)
            {
                return false;
            }
            LastInvalidated = invalidated;
            return true;
        }

        private static bool SameItems<T>(SortedDictionary<int, T> first, SortedDictionary<int, T> second)
        {
            if (first.Count != second.Count)
            {
                return false;
            }
            foreach (KeyValuePair<int, T> pair in first)
            {
                T other;
                if (!second.TryGetValue(pair.Key, out other) || !object.Equals(pair.Value, other))
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            // From fields that Equals compares, so equal operations hash alike.
            return (ID == null ? 0 : ID.GetHashCode()) ^ (Name == null ? 0 : Name.GetHashCode());
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;

            Operation other = (Operation)obj;

            return object.Equals(ID, other.ID)
                && object.Equals(Name, other.Name)
                && object.Equals(Description, other.Description)
                && object.Equals(DataType, other.DataType)
                && IsCached == other.IsCached
                && CacheDuration == other.CacheDuration
                && SameItems(InputParameters, other.InputParameters)
                && SameItems(Columns, other.Columns);
        }
    }
}
