using System.Collections.Generic;
using System.Linq;

namespace Evdetec.ED.Main
{
    /// <summary>
    /// A named group of users, by their e-mail addresses; the server's unit. A group made from its
    /// name only has no members.
    /// </summary>
    public class Group
    {
        public Group(string name)
            : this(name, Enumerable.Empty<string>())
        {
        }

        public Group(string name, IEnumerable<string> userEmails)
        {
            Name = name;
            UserEmails = userEmails;
        }

        public string Id { get; set; }

        public string Name { get; private set; }

        public IEnumerable<string> UserEmails { get; set; }
    }
}
