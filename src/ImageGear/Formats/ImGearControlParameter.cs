using System.Collections.Generic;

namespace ImageGear.Formats
{
    /// <summary>A named parameter that controls a format driver.</summary>
    public class ImGearControlParameter
    {
        /// <summary>Creates a parameter with its name and default value.</summary>
        public ImGearControlParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>Gets the name.</summary>
        public string Name { get; }

        /// <summary>Gets or sets the value.</summary>
        public object Value { get; set; }
    }

    /// <summary>The control parameters of a format driver.</summary>
    public class ImGearControlParameters
    {
        private readonly List<ImGearControlParameter> m_Parameters = new List<ImGearControlParameter>();

        /// <summary>Adds a parameter.</summary>
        public void AddParameter(ImGearControlParameter parameter)
        {
            m_Parameters.Add(parameter);
        }

        /// <summary>Gets the parameter of a name, or null.</summary>
        public ImGearControlParameter GetByName(string name)
        {
            return m_Parameters.Find(parameter => parameter.Name == name);
        }
    }
}
