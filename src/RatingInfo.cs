using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xsolla.Demo;
using Xsolla.UserAccount;

/// <summary>
/// Rating groups, each from its lowest rating up to the next group's.
/// </summary>
[CreateAssetMenu(fileName = "RatingInfo", menuName = "SO/RatingInfo", order = 52)]
public class RatingInfo : ScriptableObject
{
    [System.Serializable]
    public class Group
    {
        public string Name;
        public int MinRating;
    }

    [SerializeField] private List<Group> _groups = new List<Group>();

    /// <summary>
    /// The group of the signed-in user's "Rating" attribute; no rating counts as zero.
    /// </summary>
    public Group GetCurrentGroup()
    {
        UserAttribute attribute = UserAttributes.IsExist ? UserAttributes.Instance.GetAttribute("Rating", out UserAttributes.AttributesError _) : null;
        int rating = attribute is null ? 0 : int.Parse(attribute.value);
        return _groups.LastOrDefault(g => rating >= g.MinRating) ?? _groups[0];
    }
}
