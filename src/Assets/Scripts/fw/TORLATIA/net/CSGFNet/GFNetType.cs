/*
 * Names the three transport kinds and creates a new GFNet of the matching class on request. Each
 * instance keeps its class name. Instantiate picks the concrete type with a switch on that name,
 * and GetSType returns its last three letters.
 */
using System;

namespace TORLATIA.Net.CSGFNet
{
    public class GFNetType
    {

        public static readonly GFNetType TCP = new GFNetType(TYPE_TCP);
        public static readonly GFNetType UDP = new GFNetType(TYPE_UDP);
        public static readonly GFNetType CLS = new GFNetType(TYPE_CLS);

        const string TYPE_TCP = "GFNetTCP";
        const string TYPE_UDP = "GFNetUDP";
        const string TYPE_CLS = "GFNetCLS";

        string ns, cname;
        Type type;

        /// <summary>
        /// Builds the namespace from this type's full name, looks up the named class in the CSGFNet
        /// assembly and prints the result, which is null when the class is not found there.
        /// </summary>
        private GFNetType(string clsname)
        {
            string s = typeof(GFNetType).ToString();
            ns = s.Substring(0, s.LastIndexOf("."));
            cname = clsname;
            type = Type.GetType(ns + "." + clsname + ", CSGFNet");
            Console.WriteLine(ns + "." + clsname + ", CSGFNet : " + type);
        }

        /// <summary>
        /// Each call returns a new object.
        /// </summary>
        public GFNet Instantiate()
        {

            switch (cname)
            {
                case TYPE_TCP:
                    return new GFNetTCP();
                case TYPE_UDP:
                    return new GFNetUDP();
                case TYPE_CLS:
                    return new GFNetCLS();
                default:
                    throw new GFNetException("Unknown Socket Type: " + cname);
            }

        }

        /**
         * gets NetType name only, deleting 'GFNet' string prefix.
         * ex) GFNetTCP -> TCP
         */
        public string GetSType()
        {
            // Relies on the suffix being exactly three characters, which holds for all three
            // defined names.
            return cname.Substring(cname.Length - 3);
        }
    }
}
