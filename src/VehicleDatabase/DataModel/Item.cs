using System;
using System.Linq;

namespace VehicleDatabase.DataModel
{
    /// <summary>
    /// An element of a database collection, with its id and its name
    /// </summary>
    [Serializable]
    public class Item
    {
        public int id;
        public string name;

        /// <summary>
        /// Copies every value of other into this item, id and name included
        /// </summary>
        public virtual void Copy(Item other)
        {
            id = other.id;
            name = other.name;
        }
    }

    /// <summary>
    /// An item whose values are kept in numbered slots
    /// </summary>
    [Serializable]
    public class ItemWithVariables : Item
    {
        public VariableCollection values = new VariableCollection();

        public override void Copy(Item other)
        {
            base.Copy(other);

            values = new VariableCollection();
            ItemWithVariables otherWithVariables = other as ItemWithVariables;
            if (otherWithVariables != null)
            {
                foreach (Variable variable in otherWithVariables.values)
                {
                    values.Add(new Variable { id = variable.id, value = variable.value });
                }
            }
        }
    }

    /// <summary>
    /// A numbered slot of an item and the asset it holds
    /// </summary>
    [Serializable]
    public class Variable
    {
        public int id;
        public UnityEngine.Object value;
    }

    [Serializable]
    public class VariableCollection : ListWrapper<Variable>
    {
        /// <summary>
        /// Determines whether the slot id exists and holds a value
        /// </summary>
        public bool Exists(int id)
        {
            return this.Any(variable => variable.id == id && variable.value != null);
        }

        /// <summary>
        /// Determines whether the slot id exists, whatever it holds
        /// </summary>
        public bool ExistsId(int id)
        {
            return this.Any(variable => variable.id == id);
        }

        /// <summary>
        /// Returns the value of the slot id; throws if the item has no such slot
        /// </summary>
        public UnityEngine.Object ReadObject(int id)
        {
            Variable found = this.FirstOrDefault(variable => variable.id == id);
            if (found == null)
            {
                throw new VehicleDatabaseException("There is no value with id " + id);
            }

            return found.value;
        }
    }
}
