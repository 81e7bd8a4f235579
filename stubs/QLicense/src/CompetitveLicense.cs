// Stand-in for QLicense.CompetitveLicense from the in-house QLicense library (not served by any registry):
// a competitive (floating) licence borrowed from Master, as its JSON reply names it.
namespace QLicense
{
    public class CompetitveLicense
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
