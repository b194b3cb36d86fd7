/*
 * Defines the vehicle database collections: typed lists of items with an id and a name, plus id
 * lists that refer to items. DatabaseCollection gives every new or duplicated item the lowest free
 * non-negative id, optionally also avoiding ids held elsewhere. It makes each name unique by
 * bumping its trailing digits, and it offers lookup by id and name. User vehicles are also found
 * by menu key, and IntIdCollection stores the ids themselves as its elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace VehicleDatabase.DataModel
{
    [Serializable]
    public class VehicleCollection : DatabaseCollection<Vehicle>
    {
    }

    [Serializable]
    public class MotorVehicleCollection : DatabaseCollection<MotorVehicle>
    {
    }

    [Serializable]
    public class TrailerCollection : DatabaseCollection<Trailer>
    {
    }
    
    [Serializable]
    public class UserVehicleCollection : DatabaseCollection<UserVehicle>
    {
        /// <summary>
        /// User vehicles also use their generated unique name as their menu key.
        /// </summary>
        public override UserVehicle Create()
        {
            UserVehicle uv = base.Create();
            uv.key = uv.name;
            return uv;
        }

        /// <summary>
        /// Returns the first user vehicle whose key equals menuKey, or null when none does.
        /// </summary>
        public UserVehicle GetByMenuKey(string menuKey)
        {
            return this.FirstOrDefault(us => us.key == menuKey);
        }
    }

    /// <summary>
    /// Database collection of Vehicles, Motor Vehicles and Trailers
    /// </summary>
    /// <typeparam name="T">Vehicle, Motor Vehicle or Trailer</typeparam>
    [Serializable]
    public class DatabaseCollection<T> : ListWrapper<T> where T : Item, new()
    {
        /// <summary>
        /// Creates a new object with a unique ID
        /// </summary>
        public virtual T Create()
        {
            var ids = GetIds();
            return Create(ids);
        }

        /// <summary>
        /// Creates a new object with a unique ID, checking additionally if are the same as in othersId
        /// </summary>
        public T Create(IEnumerable<int> othersId)
        {
            T item = new T();

            item.id = GetUniqueId(othersId);

            item.name = GetUniqueName();

            Add(item);

            return item;
        }

        /// <summary>
        /// Copies the item at index with a fresh id and name, appends it, then calls Swap with
        /// index + 1 and the last index. Returns false for an invalid index.
        /// </summary>
        public bool Duplicate(int index)
        {
            var ids = GetIds();
            return Duplicate(index, ids);
        }

        public bool Duplicate(int index, IEnumerable<int> othersId)
        {
            if (!IsIndexValid(index))
            {
                return false;
            }

            T original = this[index];
            T copy = new T();
            copy.Copy(original);

            copy.id = GetUniqueId(othersId);
            copy.name = GetUniqueName(copy.name);
            Add(copy);

            int newIndex = index + 1;
            int lastElementIndex = Count - 1;

            Swap(newIndex, lastElementIndex);

            return true;

        }

        public T GetByName(string name)
        {
            return this.FirstOrDefault(item => item.name == name);
        }

        public T GetById(int id)
        {
            return this.FirstOrDefault(item => item.id == id);
        }

        public bool ContainsId(int id)
        {
            return GetIds().Contains(id);
        }

        /// <summary>
        /// Lazy: ids are looked up only when the result is enumerated, and ids with no matching
        /// item yield null entries.
        /// </summary>
        public IEnumerable<T> GetByIds(IEnumerable<int> ids)
        {
            return ids.Select(id => GetById(id));
        }

        public IEnumerable<int> GetIds()
        {
            return this.Select(item => item.id);
        }

        /// <summary>
        /// Returns the first item whose id is absent from ids, or null when every item's id is
        /// listed.
        /// </summary>
        public T GetFirstExceptIds(IEnumerable<int> ids)
        {
            return this.list.FirstOrDefault(item => ids.All(id => item.id != id));
        }

        public bool RemoveById(int id)
        {
            T item = GetById(id);
            return Remove(item);
        }

        public int FindIndexById(int id)
        {
            return FindIndex(item => item.id == id);
        }

        /// <summary>
        /// Returns the smallest non-negative id used neither here nor in othersId. Only 0 to length
        /// - 1 need trying: if all of them are taken, the ids are exactly 0 to length - 1 and max +
        /// 1 is returned. Example: {0, 1, 3} gives 2, {0, 1, 2} gives 3, and no ids gives 0.
        /// </summary>
        public int GetUniqueId(IEnumerable<int> othersId)
        {
            int[] ids = GetIds().Concat(othersId).ToArray();

            if (!ids.Any())
            {
                return 0;
            }

            for (int i = 0; i < ids.Length; ++i)
            {
                bool isUnique = true;

                //Comprobando si existe ya un vehículo con Id i
                for (int j = 0; j < ids.Length; ++j)
                {
                    if (ids[j] == i)
                    {
                        isUnique = false;
                        break;
                    }
                }

                if (isUnique) return i;
            }

            return ids.Max() + 1;
        }

        public int GetUniqueId()
        {
            return GetUniqueId(Enumerable.Empty<int>());
        }

        public bool IsNameUnique(string name)
        {
            return this.All(item => item.name != name);
        }

        /// <summary>
        /// Default names start from the type name plus 0, for example Trailer0 for a
        /// TrailerCollection.
        /// </summary>
        public string GetUniqueName()
        {
            return GetUniqueName(typeof(T).Name + "0");
        }

        /// <summary>
        /// While the name is taken, its trailing number is incremented and the result is checked
        /// again recursively: Vehicle0 becomes Vehicle1, and Truck9 becomes Truck10.
        /// </summary>
        public string GetUniqueName(string name)
        {

            if(!IsNameUnique(name))
            {
                string r = @"(\d+)$";

                Match match = Regex.Match(name, r, RegexOptions.RightToLeft);
                if(match.Success)
                {
                    name = Regex.Replace(name, r, m => (Convert.ToInt32(m.Groups[1].Value) + 1).ToString());
                    return GetUniqueName(name);
                }
                else
                {
                    // A name with no trailing digits gets "0" appended and is checked again.
                    return GetUniqueName(name + "0");
                }
                
            }

            return name;
        }

        public string[] NameToStringArray()
        {
            return this.Select(item => item.name).ToArray();
        }

        /// <summary>
        /// Builds a new collection holding the same item objects; Enumerable.Cast throws
        /// InvalidCastException on the first item that is not a TX.
        /// </summary>
        public DatabaseCollection<TX> CastItem<TX>() where TX: Item, new()
        {
            DatabaseCollection<TX> collection = new DatabaseCollection<TX>();

            foreach(TX item in this.Cast<TX>())
            {
                collection.Add(item);
            }

            return collection;
        }
    }

    /// <summary>
    /// Collection of Ids
    /// </summary>
    /// <typeparam name="T">Type of Ids</typeparam>
    public abstract class IdCollection<T> : ListWrapper<T>
    {
        public abstract IEnumerable<int> GetIds();

        public abstract int GetIdByIndex(int index);

        public abstract void AddIdFromItem(Item item);
        /// <summary>
        /// Determines whether a item has this id
        /// </summary>
        public abstract bool ExistsId(int id);

        public abstract bool SetUniqueIdFromItem(int index, Item item);

        public abstract void SetIdFromItem(int index, Item item);
    }

    [Serializable]
    public class IntIdCollection : IdCollection<int>
    {
        /// <summary>
        /// The stored integers are the ids themselves, so the collection is returned as is.
        /// </summary>
        public override IEnumerable<int> GetIds()
        {
            return this;
        }

        public override int GetIdByIndex(int index)
        {
            return this[index];
        }

        public override void AddIdFromItem(Item item)
        {
            Add(item.id);
        }

        public override bool ExistsId(int id)
        {
            return Contains(id);
        }

        public override bool SetUniqueIdFromItem(int index, Item item)
        {
            return SetUnique(index, item.id);
        }

        public override void SetIdFromItem(int index, Item item)
        {
            this.Set(index, item.id);
        }
    }
}
