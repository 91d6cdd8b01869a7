// Stand-in for Unisave's Entity base and entity query (the back end can't be had here); stored by EntityStore.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Newtonsoft.Json;

namespace Unisave.Entities
{
    public abstract class Entity
    {
        /// <summary>The document key; null until the entity is first saved.</summary>
        [JsonProperty("_key")]
        public string EntityId { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }

        /// <summary>Inserts or overwrites (the code only ever passes carefully = false).</summary>
        public void Save(bool carefully = false) => EntityStore.Save(this);

        public void Delete() => EntityStore.Delete(this);
    }

    /// <summary>DB.TakeAll&lt;T&gt;(): the filters run over every stored entity of the collection.</summary>
    public class EntityQuery<T> where T : Entity, new()
    {
        readonly List<Func<T, bool>> filters = new List<Func<T, bool>>();

        public EntityQuery<T> Filter(Expression<Func<T, bool>> predicate)
        {
            filters.Add(predicate.Compile());
            return this;
        }

        public List<T> Get() => EntityStore.LoadAll<T>().Where(e => filters.All(f => f(e))).ToList();

        public T First() => Get().FirstOrDefault();
    }
}
