/*
 * Service models one web service of a server: its identity, its description, a status log and its
 * operations in a dictionary sorted by name, all exposed as data contract members. Most setters
 * stamp LastUpdated, and setting Description also appends to the status log. Update merges a
 * freshly fetched copy into this instance: it removes, adds or updates operations and records each
 * change in the log, which GetStatus prints under the service name. InputParameter holds one
 * parameter's name, description, type and ordinal and is compared by value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace Dortedex.Genius.GeniusExcel
{
    [DataContract]
    public class Service
    {
        private string id;
        private string serverID;
        private string name;
        private string description;
        private DateTime lastUpdated;

        /// <summary>
        /// A newline-separated log of changes. The constructor starts it at "New" and Update clears
        /// it.
        /// </summary>
        protected string status;

        private SortedDictionary<string, Operation> operations;

        public Service(string serverID, string id, string name, string description)
        {
            this.serverID = serverID;
            this.id = id;
            this.name = name;
            this.description = description;

            this.status = "New";
            this.lastUpdated = DateTime.Now;
        }

        [DataMember]
        public string ID
        {
            get { return id; }
            set { LastUpdated = DateTime.Now; id = value; }
        }

        [DataMember]
        public string ServerID
        {
            get { return serverID; }
            set { LastUpdated = DateTime.Now; serverID = value; }
        }

        [DataMember]
        public string Name
        {
            get { return name; }
            set { LastUpdated = DateTime.Now; name = value; }
        }

        [DataMember]
        public string Description
        {
            get { return description; }
            // Every assignment adds "Description changed" to the log, even of the same text, so
            // Update checks for equality before assigning.
            set { this.AddStatus("Description changed"); LastUpdated = DateTime.Now; description = value; }
        }

        [DataMember]
        public DateTime LastUpdated
        {
            get { try { return lastUpdated; } catch { return DateTime.Now; } }
            set { lastUpdated = value; }
        }

        [DataMember]
        public string Status
        {
            get { return status; }
            set { status = value; }
        }

        [DataMember]
        public SortedDictionary<string, Operation> Operations
        {
            // The dictionary is created on demand because DataContract deserialization skips
            // constructors. Because of this the getter never returns null.
            get { if (operations == null) { operations = new SortedDictionary<string, Operation>(); } return operations; }
            // Replacing the dictionary stamps LastUpdated, but changes made through the getter do
            // not.
            set { LastUpdated = DateTime.Now; operations = value; }
        }

        private void AddStatus(string stat)
        {
            // A null or empty log is replaced, so the log never starts with a newline.
            if (!string.IsNullOrEmpty(status) && status.Length > 0)
            {
                this.status = this.status + Environment.NewLine + stat;
            }
            else
            {
                this.status = stat;
            }
        }

        public string GetStatus()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Service: " + Name + Environment.NewLine);
            sb.Append(status);
            return sb.ToString();
        }

        public bool Update(Service service)
        {
            // Clearing the log first means the log and the return value describe only this merge.
            status = string.Empty;

            // The values are compared first, so an unchanged description adds no log line and does
            // not by itself make Update return true.
            if (!object.Equals(this.Description, service.Description))
            {
                this.Description = service.Description;
            }

            List<string> names = new List<string>();
            // Names to remove are collected first, because changing a SortedDictionary while
            // enumerating it throws InvalidOperationException.
            foreach (Operation operation in this.Operations.Values)
            {
                if (!service.Operations.ContainsKey(operation.Name))
                {
                    names.Add(operation.Name);
                }
            }

            if (names.Count > 0)
            {
                foreach (string name in names)
                {
                    this.Operations.Remove(name);
                    this.AddStatus("Removed Operation: " + name);
                }
            }

            foreach (Operation operation in service.Operations.Values)
            {
                Operation currentOperation;
                if (!this.Operations.ContainsKey(operation.Name))
                {
                    // A new operation is added by reference to the other service's instance.
                    this.Operations.Add(operation.Name, operation);
                    this.AddStatus("Added Operation: " + operation.Name);
                }
                else
                {
                    currentOperation = this.Operations[operation.Name];
                    // An existing operation is updated in place and keeps its local instance. Its
                    // Status goes into the log only when Operation.Update reports a change.
                    if (currentOperation.Update(operation))
                    {
                        this.AddStatus("Modifed Operation: " + operation.Name + " " + currentOperation.Status);
                    }
                }
            }

            // Returns true when any line was logged; one removed operation X, for example, logs
            // "Removed Operation: X" and gives true.
            return this.status.Length > 0;
        }

        public override int GetHashCode()
        {
            // From fields that Equals compares, so equal services hash alike.
            return (ID == null ? 0 : ID.GetHashCode()) ^ (Name == null ? 0 : Name.GetHashCode());
        }

        /// <summary>
        /// The types must match exactly. ServerID, Status and LastUpdated are not compared, and
        /// operations must match one to one by name and Operation.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (GetType() != obj.GetType())
                return false;

            Service other = (Service)obj;

            if (!object.Equals(this.ID, other.ID))
            {
                return false;
            }

            if (!object.Equals(this.Name, other.Name))
            {
                return false;
            }

            if (!object.Equals(this.Description, other.Description))
            {
                return false;
            }

            // Equal counts, plus every local name being found in the other, mean both hold the
            // same set of names.
            if (this.Operations.Count != other.Operations.Count)
            {
                return false;
            }

            foreach (Operation operation1 in this.Operations.Values)
            {
                Operation operation2 = null;
                if (other.Operations.TryGetValue(operation1.Name, out operation2))
                {
                    if (!operation1.Equals(operation2))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }
    }

    [DataContract]
    public class InputParameter
    {
        private string name;
        private string description;
        private string dataType;
        private int ordinal;

        public InputParameter() { }

        public InputParameter(string name, string description, string dataType, int ordinal)
        {
            this.name = name;
            this.description = description;
            this.dataType = dataType;
            this.ordinal = ordinal;
        }

        [DataMember]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [DataMember]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        [DataMember]
        public string DataType
        {
            get { return dataType; }
            set { dataType = value; }
        }

        [DataMember]
        public int Ordinal
        {
            get { return ordinal; }
            set { ordinal = value; }
        }

        /// <summary>
        /// All four fields are compared. GetHashCode leaves out Description, so parameters that
        /// differ only there are unequal but hash alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (GetType() != obj.GetType())
                return false;

            InputParameter other = (InputParameter)obj;

            if (!object.Equals(this.Name, other.Name))
            {
                return false;
            }

            if (!object.Equals(this.Description, other.Description))
            {
                return false;
            }
            if (!object.Equals(this.DataType, other.DataType))
            {
                return false;
            }
            if (!this.Ordinal.Equals(other.Ordinal))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // From fields that Equals compares, so equal parameters hash alike.
            return (Name == null ? 0 : Name.GetHashCode()) ^ (DataType == null ? 0 : DataType.GetHashCode()) ^ Ordinal;
        }
    }
}
