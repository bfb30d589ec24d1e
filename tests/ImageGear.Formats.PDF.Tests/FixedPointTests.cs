/*
 * Checks the 16.16 fixed-point helpers on ImGearPDF: conversion from short, int and double,
 * rounding at the half, rounding down on truncation, and clamping of ints beyond ±32767.
 */
using Xunit;

namespace ImageGear.Formats.PDF.Tests
{
    public class FixedPointTests
    {
        [Fact]
        public void ConversionsRoundTruncateAndClamp()
        {
            Assert.Equal(3 << 16, ImGearPDF.ShortToFixed(3));
            // 0x18000 is 1.5: one unit less rounds to 1, and 1.5 itself rounds up to 2.
            Assert.Equal(1, ImGearPDF.FixedRoundToShort(0x18000 - 1));
            Assert.Equal(2, ImGearPDF.FixedRoundToShort(0x18000));
            Assert.Equal(1, ImGearPDF.FixedTruncToShort(0x1FFFF));
            Assert.Equal(-2 << 16, ImGearPDF.IntToFixed(-2));
            Assert.Equal(int.MaxValue, ImGearPDF.IntToFixed(32768));
            Assert.Equal(int.MinValue, ImGearPDF.IntToFixed(-32768));
            Assert.Equal(32767 << 16, ImGearPDF.IntToFixed(32767));
            Assert.Equal(3, ImGearPDF.FixedRoundToInt(0x28000));
            Assert.Equal(2, ImGearPDF.FixedTruncToInt(0x2FFFF));
            // Truncation rounds down, so a fixed -1 (just below zero) gives -1, not 0.
            Assert.Equal(-1, ImGearPDF.FixedTruncToInt(-1));
            Assert.Equal(2.5, ImGearPDF.FixedToDouble(0x28000));
            Assert.Equal(0x28000, ImGearPDF.DoubleToFixed(2.5));
            // 0.6 of one fixed unit becomes 1, so DoubleToFixed rounds to the nearest unit rather
            // than truncating.
            Assert.Equal(1, ImGearPDF.DoubleToFixed(1.0 / 65536 * 0.6));
            Assert.Equal(-0x28000, ImGearPDF.DoubleToFixed(-2.5));
        }
    }
}
