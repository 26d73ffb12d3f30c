/*
 * Loads named survey links from bfdata.xml in the current working directory and opens each one in
 * the system browser at most once per Browser instance. If the file is missing, both dictionaries
 * stay empty.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;


public class Browser
{
    public Dictionary<string, string> _links = new Dictionary<string, string>();
    public Dictionary<string, bool> _linksTriggered = new Dictionary<string, bool>();

    public Browser()
    {
        string path = Directory.GetCurrentDirectory();
        if (!File.Exists(path + "/bfdata.xml"))
        {
            Debug.Log("FILE DOES NOT EXIST: " + path + "/bfdata.xml");
            return;
        }
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(path + "/bfdata.xml");
        
        XmlNodeList elemList = doc.GetElementsByTagName("surveylink");
        foreach (XmlNode node in elemList)
        {
            string name = node.Attributes.GetNamedItem("name").Value;
            string url = node.Attributes.GetNamedItem("url").Value;

            // Dictionary.Add throws on a repeated name attribute.
            _links.Add(name, url);
            _linksTriggered.Add(name, false);
        }
    }

    public void OpenNamedURL(string name)
    {
        if (!_links.ContainsKey(name)) return;

        // The triggered flag makes later calls with the same name do nothing.
        if (!_linksTriggered[name])
        {
            Application.OpenURL(_links[name]);
            _linksTriggered[name] = true;
        }
    }
}
