// Stand-in for the social-network SDK plug-in's example log view: keeps the lines the example menus
// add and writes each to the log.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity.Example
{
    public static class LogView
    {
        private static readonly List<string> lines = new List<string>();

        /// <summary>
        /// The lines added so far, oldest first.
        /// </summary>
        public static IList<string> Lines
        {
            get { return lines; }
        }

        public static void AddLog(string log)
        {
            lines.Add(log);
            Debug.Log(log);
        }
    }
}
