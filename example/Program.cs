using System;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;

// What a user of the library does first: register the PDF format, convert a value, start and stop the engine.
class Program
{
    static void Main()
    {
        try
        {
            ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePDFFormat());
        }
        catch (ImGearException e)
        {
            Console.WriteLine("PDF format refused ({0}): {1}", e.ErrorCode, e.Message);
        }
        int fixedValue = ImGearPDF.DoubleToFixed(2.5);
        Console.WriteLine("2.5 as fixed: 0x{0:X8}, back: {1}", fixedValue, ImGearPDF.FixedToDouble(fixedValue));
        ImGearPDF.Initialize();
        ImGearPDF.Terminate();
    }
}
