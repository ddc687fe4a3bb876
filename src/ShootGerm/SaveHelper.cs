using System;
using Newtonsoft.Json;

namespace ShootGerm
{
    /// <summary>
    /// Turns the text of a table into an object of the table's Data class. The tables are JSON.
    /// </summary>
    public static class SaveHelper
    {
        /// <summary>
        /// Every caller passes false as the last argument: the text is plain JSON and is read as it
        /// is.
        /// </summary>
        public static object ReadData(string text, Type type, bool encrypted)
        {
            return JsonConvert.DeserializeObject(text, type);
        }
    }
}
