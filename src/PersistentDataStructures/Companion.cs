/*
 * Catalog companion entity identified by id, with a display name. entityType always reports
 * "Companion" and ignores writes, and ToString returns only the id.
 */
using Newtonsoft.Json;

namespace PersistentDataStructures
{
    public class Companion : PersistentStorageEntity {
        public static  string entityTypeName = "Companion";
        public override string entityType { get { return entityTypeName; } set { } }
        public override int id { get; set; }        
       
        [JsonProperty(PropertyName = "name")]
        public  string name { get; set; }                
        
        public Companion() { }
        
        public override string ToString() { return id.ToString(); }
    }
}
