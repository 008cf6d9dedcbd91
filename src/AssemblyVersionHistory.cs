/*
 * Holds the program's release history as a fixed table of records. Each record is built from a
 * major and minor number, a date text, a short author tag and a list of change notes. The table is
 * a single static array filled by a field initializer, so every record is constructed, and every
 * date text parsed, the first time the class is touched. Each record turns its date text into a
 * DateTime with the invariant culture when it is built, and can format its numbers as a display
 * version such as 1V78. Nothing here sorts, searches or validates the table; callers read the
 * array directly.
 */
using System;

/// <summary>
/// Static holder with no methods, only the table. Nothing here adds, removes or looks up records,
/// so finding the latest version means either taking the first entry or scanning for the greatest
/// Major and Minor pair.
/// </summary>
public static class AssemblyVersionHistory
{
    /// <summary>
    /// Shared, publicly writable array whose entries run from the highest version down to 1V0.
    /// Index 0 is the newest record only as long as that order is kept by hand, with new entries
    /// added at the top and arguments given as major, minor, date text, author tag and notes.
    /// Because the array is set by a static initializer, a date text that Convert.ToDateTime
    /// rejects makes the whole class fail to initialise. That shows up as a
    /// TypeInitializationException on first access, not as an error tied to the one entry.
    /// </summary>
    public static AssemblyVersionInformation[] VersionHistory =
    {
        new AssemblyVersionInformation(1,78,"16MAY24","MNTP",new string[]{"Added support for SPEC3 and added exception info for outdated CANLib" }),
        new AssemblyVersionInformation(1,77,"28Sep23","XY",new string[]{"Debugging: Removed command line arguments" }),
        new AssemblyVersionInformation(1,76,"28Sep23","XY",new string[]{"Debugging: Showing command line arguments" }),
        new AssemblyVersionInformation(1,75,"28Sep23","XY",new string[]{"Updated the LBC firmware" }),
        new AssemblyVersionInformation(1,74,"29Mar23","XY",new string[]{"CAN Library now updated automatically", "Software updates now follow preferences" }),
        new AssemblyVersionInformation(1,73,"24Mar23","XY",new string[]{"Software will now ask to save changes before allowing download", "Improved download verbose information" }),
        new AssemblyVersionInformation(1,72,"13Mar23","XY",new string[]{"Added a delay off setting on device outputs" }),
        new AssemblyVersionInformation(1,71,"9Mar23","XY",new string[]{"Updated CANLIB with the latest vehicles" }),
        new AssemblyVersionInformation(1,70,"7Mar23","XY",new string[]{"Updated CANLIB with the latest vehicles" }),
        new AssemblyVersionInformation(1,69,"23Nov22","XY",new string[]{"Updated BRANELOR-LBC-CANIO firmware to 1V25" }),
        new AssemblyVersionInformation(1,68,"19Jan21","XY",new string[]{"Updated Volvo SPA 2020 with alternative Dipped/Main Lights","Added Volvo SPA 2022","Added Skoda Enyaq 2021"}),
        new AssemblyVersionInformation(1,67,"11Jan21","XY",new string[]{"Updated Volvo SPA 2020 with alternative Dipped/Main Lights"}),
        new AssemblyVersionInformation(1,66,"06Jan21","XY",new string[]{"Added Skoda Scout 2021","Updated VW Transporter 6.1 2020 handbrake signal"}),
        new AssemblyVersionInformation(1,65,"14Dec21","XY",new string[]{"Added Fiat Ducato 2021","Update Ford Kuga Auto 2021 Main Lights","Update Ford Transit 2020 Auto Data Lynk Speed","Added Jaguar XF 2020"}),
        new AssemblyVersionInformation(1,64,"5Nov21","XY",new string[]{"Updated Volvo SPA 2020"}),
        new AssemblyVersionInformation(1,63,"5Nov21","XY",new string[]{"Updated Volvo SPA 2020"}),
        new AssemblyVersionInformation(1,62,"2Nov21","XY",new string[]{"Added Land Rover Discovery Sport 2021","Updated Audi S3 Quattro 2021 steering wheel buttons","Updated Ford Fiesta ST 2021 clutch and hazards","Updated Volvo SPA 2020 ignition"}),
        new AssemblyVersionInformation(1,61,"27Sep21","XY",new string[]{"Updated Gear: Reverse signal for MAN TGM"}),
        new AssemblyVersionInformation(1,60,"22Sep21","XY",new string[]{"Updated signal for MAN TGM"}),
        new AssemblyVersionInformation(1,56,"22Sep21","XY",new string[]{"Updated canblib with fix for the MAN TGM"}),
        new AssemblyVersionInformation(1,55,"21Sep21","XY",new string[]{"Updated the MAN TGM 500K Gear: Reverse signal"}),
        new AssemblyVersionInformation(1,54,"11Aug21","XY",new string[]{"Updated CANIO device firmware with support for the CAN acknowledgments setting"}),
        new AssemblyVersionInformation(1,53,"11Aug21","XY",new string[]{"Updated CANIO device firmware","Added setting for CAN acknowledgement"}),
        new AssemblyVersionInformation(1,52,"10Aug21","XY",new string[]{"Device mode can now be set"}),
        new AssemblyVersionInformation(1,51,"5Aug21","XY",new string[]{"Added ability to disable firmware download in Edit menu"}),
        new AssemblyVersionInformation(1,50,"30Jul21","XY",new string[]{"Updated MAN TGM 500K 2021 Footbrake"}),
        new AssemblyVersionInformation(1,49,"30Jul21","XY",new string[]{"Added Skoda Superb 2021","Updated MAN TGM 500K 2021 Footbrake"}),
        new AssemblyVersionInformation(1,48,"27Jul21","XY",new string[]{"Added MAN TGM 500K 2021","Updated Peugeot Electric 2021 name" }),
        new AssemblyVersionInformation(1,47,"21Jul21","XY",new string[]{"Added Ford Mondeo 2021","Added Peugeot Electric 2021","Added Skoda Karoq 2021","Added Skoda Octavia 2021" }),
        new AssemblyVersionInformation(1,46,"20Jul21","XY",new string[]{"Modified Ford Transit 2020 Data Lynk Handbrake signal" }),
        new AssemblyVersionInformation(1,45,"19Jul21","XY",new string[]{"Added ability to invert output signals","Updated firmware to match" }),
        new AssemblyVersionInformation(1,44,"16Jul21","XY",new string[]{"Updated MAN TGM 2021 PTO signal" }),
        new AssemblyVersionInformation(1,43,"14Jul21","XY",new string[]{"Updated MAN TGM 2021 Handbrake and Gear:Reverse signal" }),
        new AssemblyVersionInformation(1,42,"13Jul21","XY",new string[]{"Added Audi A3 2021","Updated MAN TGM","Updated Peugeot 5008 2021","Added Suzuki Swift 2021" }),
        new AssemblyVersionInformation(1,41,"30Jun21","XY",new string[]{"Added Cupra Formento 2021","Added Ford Eco Sport 2021","Updated Ford Transit 2020 Auto Data Lynk","Added Mercedes C200 2021","Added Peugeot 508 2021","Updated VW Toureg 2021","Updated VW Transporter 6.1 2020","Added VW Golf ETSI 2021" }),
        new AssemblyVersionInformation(1,40,"23Jun21","XY",new string[]{"Added Ford Kuga Auto 2021","Updated Ford Transit 2020 Auto Data Lynk","Added MAN TGM 2021","Added Mazda 3 2021","Added Mazda CX30 2021","Added Peugeot 308 2021","Updated Peugeot Partner 2020","Added Peugeot Partner 2021","Added Renault Zoe 2021","Added Toyota Rav 4 Hybrid 2021","Added VW ID3 2021" }),
        new AssemblyVersionInformation(1,39,"04May21","XY",new string[]{"Added CAN drop out time settings per output channel","Updated firmware to support" }),
        new AssemblyVersionInformation(1,38,"29Mar21","XY",new string[]{"Added Audi A6 2020","Updated Volvo SPA speed" }),
        new AssemblyVersionInformation(1,37,"24Mar21","XY",new string[]{"Vehicle functions now show the friendly name if there is one","Frequency divisor and multiplier can now be set by the user","Added BMW X5 G05 2021","Added Honda Civic 2021","Added Hyundai Tucson NX4 Hybrid 2021","Added Kia e-Niro 2021","Added LDV EV80 2020","Added Mercedes E400D AMG 2021","Added Mini Countryman Edrive 2018","Added Peugeot 5008 2021","Added Peugeot Expert 2020","Added Peugeot Expert 2020 Auto","Added Skoda Octavia vRS 2020","Added Vauxhall Vivaro 2020 Auto","Added VW Polo GTI 2021","Updated CANIO firmware","Updated the Speed with units. User can convert to MPH using multiplier/divisor." }),
        new AssemblyVersionInformation(1,36,"25Jan21","XY",new string[]{"Modified the Volvo SPA 2020 headlights" }),
        new AssemblyVersionInformation(1,35,"25Jan21","XY",new string[]{"Updated the BMW 2 Series Hatch Manual", "Added BMW 3 Series G21 2020", "Updated BMW 5 Series G31 2019", "Updated Hyundai i30 N Tourer 2019", "Added Seat EV80 2020", "Updated Peugeot 208_308 2015", "Added Peugeot Expert 2020",  "Updated SsangYong Rexton 2019", "Updated Vauxhall Vivaro 2020", "Updated Volvo SPA 2020", "Added VW Polo GTI 2021"}),
        new AssemblyVersionInformation(1,34,"12Nov20","XY",new string[]{"Fixed issue reading configurations in different regions" }),
        new AssemblyVersionInformation(1,33,"11Nov20","XY",new string[]{"Improved error feedback on \"Device not supported\" error" }),
        new AssemblyVersionInformation(1,32,"27Oct20","XY",new string[]{"Added Audi Q3 2020", "Added MAN TGE YU 2020", "Added Rear door to Mercedes Sprinter 2018", "Added additional signals to the Mercedes Vito 2019", "Added speed signal to the Renault Master 2012", "Added Volvo SPA 2020"}),
        new AssemblyVersionInformation(1,31,"07Oct20","XY",new string[]{"Added support for BRANELOR-LBC-CANIO-SPEC1" }),
        new AssemblyVersionInformation(1,30,"29Sep20","XY",new string[]{"Added Ford F-53 2020" }),
        new AssemblyVersionInformation(1,29,"21Sep20","XY",new string[]{"Added BMW X3 2020","Added Kia Stinger 2020","Added LDV Maxus V80 2020","Added Mercedes CLA 2020","Added Mercedes Sprinter 907 2018","Added Mini Cooper S 2020","Added Nissan Navara 2020","Modified Seat Ateca 2019 steering wheel button signals","Added Toyota Land Cruiser 2020"}),
        new AssemblyVersionInformation(1,28,"02Jul20","XY",new string[]{"Updated Mercedes Sprinter 2018 with door signals" }),
        new AssemblyVersionInformation(1,27,"26Jun20","XY",new string[]{"Added Audi A4 Quattro 2020","Added Audi Q7 2020","Added Audi S3 Quattro 2019","Added BMW X5 G05 2020","Added DAF FL 2020","Added Ford Ranger 2020","Added Ford Transit 2020 Auto Data Lynk","Added Hyundai Kona Electric 2019","Added Jaguar I-Pace 2019","Added Kia Pro Cee'd 2020","Added Mitsubishi L200 2.5 DID 2020","Added Renault Trafic 2020","Added Seat Leon 2019","Added Toyota Prius 2020","Added Vauxhall Vivaro 2020","Added Volvo S60 2020","Added VW Passat GTE 2020","Added VW Touareg 2020","Added VW Transporter 6.1 2020" }),
        new AssemblyVersionInformation(1,26,"23Jan20","XY",new string[]{"Added SsangYong Rexton Hybrid 2019" }),
        new AssemblyVersionInformation(1,25,"16Jan20","XY",new string[]{"Updated BMW 2 Series Hatch handbrake" }),
        new AssemblyVersionInformation(1,24,"15Jan20","XY",new string[]{"Updated to include BMW 1 Series 118 M 2019" }),
        new AssemblyVersionInformation(1,23,"14Jan20","XY",new string[]{"Updated to include Landrover Discovery Sport 2019" }),
        new AssemblyVersionInformation(1,22,"13Jan20","XY",new string[]{"Updated to include Ford S Max 2019" }),
        new AssemblyVersionInformation(1,21,"12Dec19","XY",new string[]{"Updated to include BMW 5 Series 2019 G31" }),
        new AssemblyVersionInformation(1,20,"03Dec19","XY",new string[]{"Updated to include latest vehicle CAN interfaces" }),
        new AssemblyVersionInformation(1,19,"06MAY19","XY",new string[]{"Added Ford Ranger 2017 UK and 2019","Changed Iveco Dailey to Daily","Added Skoda Kodiac","Combined main lights and flash into Lights: main for Opel Astra K.","Added Ford Transit Connect 2019"}),
        new AssemblyVersionInformation(1,18,"17APR19","XY",new string[]{"Added Mercedes Vito 2019","Added Iveco Daily 2019" }),
        new AssemblyVersionInformation(1,17,"09APR19","XY",new string[]{"Added Volvo XC90 2018","Added Volvo XC90 2019 Body CAN Rear Module" }),
        new AssemblyVersionInformation(1,16,"09APR19","XY",new string[]{"Added BMW 330 Speed" }),
        new AssemblyVersionInformation(1,15,"29MAR19","XY",new string[]{"Added Landrover Discovery 5 Speed" }),
        new AssemblyVersionInformation(1,14,"27MAR19","XY",new string[]{"Added Landrover Discovery 5 Engine Crank","Changed Landrover Discovery 5 Engine Run description" }),
        new AssemblyVersionInformation(1,13,"08MAR19","XY",new string[]{"Added support for the \"Awake\" signal","Added the latest LBC firmware" }),
        new AssemblyVersionInformation(1,12,"31JAN19","XY",new string[]{"Fixed error with LBC CANIO firmware updating","Updated canlib to latest" }),
        new AssemblyVersionInformation(1,11,"21JAN19","XY",new string[]{"Removed OuputCurrent option for unsupported outputs","Analog vehicle functions only shown for analog frequency supported outputs","Message shown in download page when no devices connected", "Added support for BRANELOR-VOC and Video" }),
        new AssemblyVersionInformation(1,10,"21JAN19","XY",new string[]{"Added support for analog freqency outputs" }),
        new AssemblyVersionInformation(1,9,"29AUG18","XY",new string[]{"Improved startup with missing file","Improved the About interface","Improved the COM port naming to include device description" }),
        new AssemblyVersionInformation(1,8,"10AUG17","XY",new string[]{"Added support for analog vehicle functions." }),
        new AssemblyVersionInformation(1,7,"17MAY17","XY",new string[]{"Fixed serial port error.","Corrected downloading display text order." }),
        new AssemblyVersionInformation(1,6,"03MAY17","QZ",new string[]{"Modification to Reset Received Handler" }),
        new AssemblyVersionInformation(1,5,"02MAY17","XY",new string[]{"Added new comments to the verbose mode" }),
        new AssemblyVersionInformation(1,4,"02MAY17","XY",new string[]{"Added a verbose mode and timestamps to the downloader" }),
        new AssemblyVersionInformation(1,3,"11APR17","QZ",new string[]{"Reworked version history system." }),
        new AssemblyVersionInformation(1,2,"10APR17","XY",new string[] { "Fixed issue with \"save as\" not saving outputs","Fixed problem with output patterns not loading properly" }),
        new AssemblyVersionInformation(1,0,"7APR17","XY",new string[] { "Initial Commit" }),
    };
}
/// <summary>
/// One release record holding the version numbers, the parsed date, the author tag and the change
/// notes as given. All properties have public setters, so any caller can change a record in the
/// shared table after construction.
/// </summary>
public class AssemblyVersionInformation
{
    /// <summary>
    /// Set only from the constructor's date text. A date-only text parses to midnight of that day,
    /// with an unspecified DateTime kind.
    /// </summary>
    public DateTime Stamp { get; set; }
    /// <summary>
    /// Short tag copied unchanged from the constructor; it is neither checked nor normalised, and
    /// may be null.
    /// </summary>
    public string User { get; set; }
    /// <summary>
    /// Declared before Major, but the constructor takes Major first. GetVersionString places this
    /// number after the V.
    /// </summary>
    public int Minor { get; set; }
    /// <summary>
    /// Leading part of the version number; every entry in the shared table passes 1 here.
    /// </summary>
    public int Major { get; set; }
    /// <summary>
    /// Holds the very array passed to the constructor, not a copy, so a change made through either
    /// reference alters this record's notes. Notes keep the order in which they were given.
    /// </summary>
    public string[] Details { get; set; }

    /// <summary>
    /// The parameters Major and Minor share the property names, while When, Who and What map to
    /// Stamp, User and Details. No argument is checked: a null author or null notes are stored as
    /// null, and a null date text gives DateTime.MinValue. Only a non-null date text that cannot be
    /// parsed throws, with a FormatException, before any property is set.
    /// </summary>
    public AssemblyVersionInformation(int Major, int Minor, string When, string Who, string[] What)
    {
        // InvariantCulture makes month names and day-month order read the same way on every
        // machine, whatever the regional settings. With the current culture, the same text could
        // parse to a different date or fail on some locales.
        Stamp = Convert.ToDateTime(When, System.Globalization.CultureInfo.InvariantCulture);
        // The parameters shadow the properties of the same names, so the this qualifier is
        // required. Without it each parameter would be assigned to itself, and Minor and Major
        // would stay 0.
        this.Minor = Minor;
        this.Major = Major;
        User = Who;
        // Stores the caller's array reference itself, so the caller must not reuse or clear that
        // array after building the record.
        Details = What;
    }

    /// <summary>
    /// Builds the display form from the two numbers alone; the date, author and notes play no part
    /// in it.
    /// </summary>
    public string GetVersionString()
    {
        // Joins the numbers with a capital V and no padding: Major 1 and Minor 78 give 1V78, and
        // Minor 5 gives 1V5. Because nothing is padded, comparing these strings as text does not
        // follow version order; 1V5 sorts after 1V49 in an ordinal compare, so compare Major and
        // Minor as integers instead.
        return Major.ToString() + "V" + Minor.ToString();
    }
}
