using System;
using System.Collections.Generic;

namespace Evdetec.CustomControls.Converters
{
    /// <summary>
    /// Stores a list of strings (e-mails, group names) as one setting string, items joined with
    /// ';', and reads it back. Empty entries are skipped, so null or "" gives an empty collection.
    /// </summary>
    public class EnumerableToStringConverter
    {
        private const char Separator = ';';
        private static readonly EnumerableToStringConverter _instance = new EnumerableToStringConverter();

        public static EnumerableToStringConverter Instance
        {
            get { return _instance; }
        }

        public string Convert(IEnumerable<string> values)
        {
            return string.Join(Separator.ToString(), values);
        }

        public T ConvertBack<T>(string value) where T : ICollection<string>, new()
        {
            var result = new T();
            if (value == null)
            {
                return result;
            }
            foreach (var item in value.Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries))
            {
                result.Add(item);
            }
            return result;
        }
    }
}
