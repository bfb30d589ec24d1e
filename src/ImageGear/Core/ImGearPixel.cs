namespace ImageGear.Core
{
    /// <summary>A pixel value: one integer per channel.</summary>
    public class ImGearPixel
    {
        private readonly int[] m_Channels;

        /// <summary>Creates a pixel of a number of channels of a bit depth, all zero.</summary>
        public ImGearPixel(int channelCount, int channelDepth)
        {
            m_Channels = new int[channelCount];
            ChannelDepth = channelDepth;
        }

        /// <summary>Gets the number of channels.</summary>
        public int ChannelCount
        {
            get { return m_Channels.Length; }
        }

        /// <summary>Gets the bits of each channel.</summary>
        public int ChannelDepth { get; }

        /// <summary>Gets or sets a channel's value.</summary>
        public int this[int channel]
        {
            get { return m_Channels[channel]; }
            set { m_Channels[channel] = value; }
        }
    }
}
