using System.Collections;
using System.Collections.Generic;
using EV3Programs.Representation;
using LitJson;

namespace EV3Programs.Unparser
{
    /// <summary>
    /// JSON objects.
    /// 
    /// Implemented in such a way that JsonData objects are structurally updated when fields are modified.
    /// </summary>
    public abstract class JsonObject
    {
        /// <summary>
        /// One JsonData serves as the dictionary, so changes through AsDict appear in AsJsonData at
        /// once.
        /// </summary>
        protected readonly IDictionary jsonObj = new JsonData();

        public JsonObject() : base() {}

        public LitJson.JsonData AsJsonData
        {
            get
            {
                var data = (JsonData)jsonObj;
                // A new JsonData has no type yet; clearing it as a dictionary makes it an empty
                // object, so it writes "{}" and not null.
                if (!data.IsObject)
                    ((IDictionary)data).Clear();
                // Hack to make an empty JsonData an empty object, keeps the dictionary
                // intact otherwise, and doesn't throw if already set as an object.
                return data;
            }
        }

        public IDictionary AsDict
        {
            get { return jsonObj; }
        }

        public static IList CreateList()
        {
            // Clear on a new JsonData makes it an array, so an empty list writes "[]".
            IList ret = new JsonData();
            ret.Clear();
            return ret;
        }
    }

    /// <summary>
    /// A JSON serializer step, implemented in such a way that the appropriate JSON fields are always
    /// added when setting values.
    /// </summary>
    public class SerializerStep : JsonObject
    {
        public SerializerStep(string stype)
        {
            AsDict["stype"] = stype;
        }
    }

    public class SerializerSequence : JsonObject
    {
        public readonly string id;
        private IList steps; // of JsonData, elements of SerializerStep.jsonObj
        
        public SerializerSequence(string id)
        {
            this.id = id;
            // A null id leaves out the "id" key entirely rather than writing null.
            if (id != null)
                jsonObj["id"] = id;
            // "steps" is always present, even when it stays empty.
            jsonObj.Add("steps", steps = CreateList());
        }

        internal void AddStep(JsonData step)
        {
            steps.Add(step);
        }
    }

    public class SerializerScope : JsonObject
    {
        private IList comments; // of JsonData, elements of SerializerComment.jsonObj
        private IList sequences; // of JsonData, elements of SerializerSequence.jsonObj

        internal void AddComment(JsonData comment)
        {
            // "comments" and "sequences" are made on first use, so a scope with none leaves out
            // the key.
            if (comments == null)
            {
                comments = CreateList();
                jsonObj.Add("comments", comments);
            }
            comments.Add(comment);
        }

        internal void AddSequence(JsonData sequence)
        {
            if (sequences == null)
            {
                sequences = CreateList();
                jsonObj.Add("sequences", sequences);
            }
            sequences.Add(sequence);
        }

        internal void RemoveSequence(JsonData sequence)
        {
            // Throws if no sequence was ever added, because the list is still null.
            sequences.Remove(sequence);
        }
    }

    public class SerializerBranch : SerializerStep
    {
        private IList cases; // of JsonData, elements of SerializerCase.jsonObj

        /// <summary>
        /// Every branch is written with stype "Case-Switch" and always has a "cases" array.
        /// </summary>
        public SerializerBranch() : base("Case-Switch")
        {
            jsonObj.Add("cases", cases = CreateList());
        }

        internal void AddCase(JsonData theCase)
        {
            cases.Add(theCase);
        }
    }

    public class SerializerCondition : JsonObject
    {
        public SerializerCondition(string ctype)
        {
            jsonObj["ctype"] = ctype;
        }
    }

    public class SerializerSource : JsonObject
    {
        public SerializerSource(string mtype)
        {
            jsonObj["mtype"] = mtype;
        }
    }

    public struct SerializerMotorDur
    {
        public readonly JsonData jsonData;

        /// <summary>
        /// Object with the fixed key "dtype" plus one caller-chosen key; a key of "dtype" would
        /// overwrite the type.
        /// </summary>
        public SerializerMotorDur(string dtype, string key, double value)
        {
            jsonData = new JsonData();
            jsonData["dtype"] = dtype;
            jsonData[key] = value;
        }
    }
}
