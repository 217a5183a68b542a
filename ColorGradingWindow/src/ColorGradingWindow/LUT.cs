/*
 * Pairs a display name with a file path.
 */
namespace ColorGradingWindow
{
    public class LUT
    {
        public string Name { get; set; }
        public string Path { get; set; }

        public LUT(string _Name, string _Path)
        {
            this.Name = _Name;
            this.Path = _Path;
        }

        /// <summary>
        /// Compares both strings by value. This overload does not override object.Equals, and a
        /// null other throws.
        /// </summary>
        public bool Equals(LUT other)
        {
            return this.Name == other.Name && this.Path == other.Path;
        }

    }
}
