/*
 * Describes one column by name, data-type text and ordinal; the three properties are the
 * data-contract members, and equality and hashing compare the same three values, so two separately
 * built columns with matching fields are equal.
 */
using System;
using System.Runtime.Serialization;

namespace Dortedex.Genius.GeniusExcel
{
    [DataContract]
    public class Column
    {
        #region Initialisation
        public Column()
        {
        }

        /// <summary>
        /// Takes the three values as given, with no checks; the parameterless constructor leaves
        /// the name and data type null and the ordinal 0.
        /// </summary>
        public Column(string name, string dataType, int ordinal)
        {
            this.name = name;
            this.dataType = dataType;
            this.ordinal = ordinal;
        }
        #endregion

        #region Properties
        private string name;
        [DataMember]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string dataType;
        [DataMember]
        public string DataType
        {
            get { return dataType; }
            set { dataType = value; }
        }

        private int ordinal;
        [DataMember]
        public int Ordinal
        {
            get { return ordinal; }
            set { ordinal = value; }
        }
        #endregion

        #region Function overrides
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // An exact type match is required, so a Column never equals an instance of a subclass
            // even when all three fields match, and the cast below cannot fail.
            if (this.GetType() != obj.GetType())
                return false;

            Column compareObject = (Column)obj;

            // object.Equals treats two null names as equal, so columns whose names or data types
            // are both null still compare equal.
            if (!object.Equals(Name, compareObject.Name))
                return false;

            if (!object.Equals(DataType, compareObject.DataType))
                return false;

            if (!Ordinal.Equals(compareObject.Ordinal))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // From the fields that Equals compares, so equal columns hash alike.
            return (Name == null ? 0 : Name.GetHashCode()) ^ (DataType == null ? 0 : DataType.GetHashCode()) ^ Ordinal;
        }
        #endregion
    }
}
