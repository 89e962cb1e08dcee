// Stand-in for the Xsolla login SDK's user attributes (sign-in service). Not Xsolla: the signed-in
// user's attributes are the host's input.
using System.Collections.Generic;
using Xsolla.UserAccount;

namespace Xsolla.UserAccount
{
    public class UserAttribute
    {
        public string key;
        public string value;
    }
}

namespace Xsolla.Demo
{
    public class UserAttributes
    {
        public enum AttributesError { None, NotFound }

        public static UserAttributes Instance { get; set; }
        public static bool IsExist => Instance != null;
        public List<UserAttribute> Attributes { get; } = new();

        public UserAttribute GetAttribute(string key, out AttributesError error)
        {
            UserAttribute attribute = Attributes.Find(a => a.key == key);
            error = attribute is null ? AttributesError.NotFound : AttributesError.None;
            return attribute;
        }
    }
}
