using System.Collections.Generic;

namespace ImageGear.Vector
{
    /// <summary>A color of a vector view.</summary>
    public struct ImGearVectorColor
    {
        /// <summary>Red.</summary>
        public byte m_r;
        /// <summary>Green.</summary>
        public byte m_g;
        /// <summary>Blue.</summary>
        public byte m_b;
        /// <summary>Alpha.</summary>
        public byte m_a;
    }

    /// <summary>A named view of vector (3D) data: its matrix and background.</summary>
    public class ImGearVectorView
    {
        private readonly string m_Name;
        private readonly float[] m_Matrix;
        private readonly ImGearVectorColor m_Background;

        /// <summary>Creates a view.</summary>
        public ImGearVectorView(string name, float[] matrix, ImGearVectorColor background)
        {
            m_Name = name;
            m_Matrix = matrix;
            m_Background = background;
        }

        /// <summary>Gets the name.</summary>
        public string GetName()
        {
            return m_Name;
        }

        /// <summary>Gets the 4x4 matrix, column by column.</summary>
        public float[] GetMatrix()
        {
            return m_Matrix;
        }

        /// <summary>Gets the background color.</summary>
        public ImGearVectorColor GetBkGnd()
        {
            return m_Background;
        }
    }

    /// <summary>Vector (3D) data: its views.</summary>
    public class ImGearVectorData
    {
        /// <summary>Gets the views.</summary>
        public List<ImGearVectorView> Views { get; } = new List<ImGearVectorView>();

        /// <summary>Gets or sets the index of the active view.</summary>
        public int ActiveViewIndex { get; set; }

        /// <summary>Gets the number of views.</summary>
        public int ViewCount
        {
            get { return Views.Count; }
        }

        /// <summary>Gets a view.</summary>
        public ImGearVectorView GetView(int index)
        {
            return Views[index];
        }
    }
}
