// Stand-in for Xamarin.Mac's Foundation (not Apple's or Xamarin's code): only the members that
// the app calls. NSBundle.MainBundle reads the Info.plist that lies beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Foundation
{
    public class NSObject
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
        }
    }

    public class NSString : NSObject
    {
        readonly string value;

        public NSString(string value)
        {
            this.value = value;
        }

        public override string ToString() => value;
    }

    public class NSUrl : NSObject
    {
        readonly string absoluteString;

        public NSUrl(string absoluteString)
        {
            this.absoluteString = absoluteString;
        }

        public override string ToString() => absoluteString;
    }

    public class NSNotification : NSObject
    {
    }

    public class NSDictionary : NSObject
    {
        readonly Dictionary<string, NSObject> values = new Dictionary<string, NSObject>();

        /// <summary>Reads the top dict of a plist: each key followed by its string value.</summary>
        internal NSDictionary(string plistPath)
        {
            var items = XDocument.Load(plistPath).Root.Element("dict").Elements().ToList();
            for (int i = 0; i + 1 < items.Count; i += 2)
            {
                values[items[i].Value] = new NSString(items[i + 1].Value);
            }
        }

        public NSObject ObjectForKey(NSObject key) => values.TryGetValue(key.ToString(), out var value) ? value : null;
    }

    public class NSBundle : NSObject
    {
        public static NSBundle MainBundle { get; } = new NSBundle();

        public NSDictionary InfoDictionary { get; } = new NSDictionary(Path.Combine(AppContext.BaseDirectory, "Info.plist"));
    }
}
