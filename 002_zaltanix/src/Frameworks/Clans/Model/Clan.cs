/*
 * Wraps a plain ClanDynamicModel, the JSON-mapped shape, behind the IClan interface. Every
 * property reads or writes straight through to the model. AssociateWith attaches the model by
 * reference rather than copying it, and it must run after ClanFactory creates the wrapper and
 * before any property is used.
 */
using System.Collections.Generic;
using Zaltanix.Frameworks.MVC;
using Newtonsoft.Json;
using Zenject;

namespace Zaltanix.Frameworks.Clans.Model
{
    public class Clan : IClan
    {
        /// <summary>
        /// Stays null until AssociateWith is called, so any property access before then throws a
        /// NullReferenceException.
        /// </summary>
        public ClanDynamicModel Data { get; private set; }

        public string Id
        {
            get { return Data.id; }
            set { Data.id = value; }
        }

        public string Name
        {
            get { return Data.name; }
            set { Data.name = value; }
        }

        public string Description
        {
            get { return Data.description; }
            set { Data.description = value; }
        }

        public string LeaderId => Data.leaderId;

        /// <summary>
        /// Scans the members in a line, comparing each Id with LeaderId, and returns null when none
        /// match. For example, members {a, b} with leaderId "c" yields null.
        /// </summary>
        public IClanMember Leader
        {
            get
            {
                foreach (IClanMember member in Members)
                {
                    if (member.Id == LeaderId)
                    {
                        return member;
                    }
                }

                return null;
            }
        }

        public int Score
        {
            get { return Data.score; }
            set { Data.score = value; }
        }

        public int MaxMembers
        {
            get { return Data.maxMembers; }
            set { Data.maxMembers = value; }
        }

        public string CountryCode
        {
            get { return Data.countryCode; }
            set { Data.countryCode = value; }
        }

        /// <summary>
        /// This is a stored count, not derived from the members dictionary, so the two values can
        /// differ.
        /// </summary>
        public int MembersCount
        {
            get { return Data.membersCount; }
            set { Data.membersCount = value; }
        }

        public IEnumerable<IClanMember> Members => Data.members.Values;

        public IEnumerable<string> VisualElements => Data.visuals.Keys;

        /// <summary>
        /// TryGetValue leaves visualValue null for an absent element, so an unknown name returns
        /// null. A null name throws.
        /// </summary>
        public string GetVisualValue(string visualElement)
        {
            Data.visuals.TryGetValue(visualElement, out string visualValue);
            return visualValue;
        }

        /// <summary>
        /// Keeps the reference, so later setter calls also change the caller's model object.
        /// </summary>
        public void AssociateWith(ClanDynamicModel model)
        {
            Data = model;
        }
    }

    public class ClanDynamicModel
    {
        public string id;
        public string name;
        public string description;
        public string leaderId;

        /// <summary>
        /// Reuse makes Json.NET fill the dictionary created in the constructor instead of assigning
        /// a new one.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Reuse)]
        public Dictionary<string, IClanMember> members;
        // pre-defined set of elements that can customize the clan
        public Dictionary<string, string> visuals;

        public int score;

        public int maxMembers;

        public string countryCode;

        public int membersCount;

        public ClanDynamicModel()
        {
            members = new Dictionary<string, IClanMember>();
            visuals = new Dictionary<string, string>();
        }
    }

    public class ClanFactory : Factory<IClan>
    {
    }
}
