using System;
using System.Collections.Generic;
using System.Linq;

namespace IxtaLia
{
    public class CMDArgParser
    {
        public CMDArgParser()
        {
            Arguments = new Dictionary<String, String[]>();
        }
        public IDictionary<String, String[]> Arguments { get; private set; }
        public void Parse(string[] args)
        {
            String currentParam = "";
            List<String> Paramvalue = new List<string>();
            foreach (var item in args)
            {
                if (item.StartsWith("-"))
                {
                    //new param found, store prev item, then start tracking the new one.
                    if (currentParam != "")
                        Arguments[currentParam] = Paramvalue.ToArray();
                    Paramvalue.Clear();
                    currentParam = item.Substring(1);
                }
                else if (currentParam == "")
                    Arguments[item] = new string[0];
                else
                    Paramvalue.Add(item);
            }

            if (currentParam != "")
                Arguments[currentParam] = Paramvalue.ToArray();
        }
        public bool Contains(string name)
        {
            return this.Arguments.ContainsKey(name);
        }
    }
}
