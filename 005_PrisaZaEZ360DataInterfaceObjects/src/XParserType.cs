namespace PrisaZa.EZ360DataInterface.Objects
{
    /// <summary>
    /// Convert to ParserType
    /// </summary>
    public enum XParserType
    {
        /// <summary>
        /// The unknown.
        /// </summary>
        UNKNOWN = 0,
        /// <summary>
        /// The  parser SICOM.
        /// </summary>
        SICOM = 1,
        /// <summary>
        /// The parser Subway POS.
        /// </summary>
        SUBWAYPOS = 2,
        /// <summary>
        /// The parser PAR.
        /// </summary>
        PAR = 3,
        /// <summary>
        /// The parser ALOHA.
        /// </summary>
        ALOHA = 4,
        /// <summary>
        /// The parser MICROS.
        /// </summary>
        MICROS = 5,
        /// <summary>
        /// The parser MNRADIANT.
        /// </summary>
        MNRADIANT = 6,
        /// <summary>
        /// The parse MNALOHA.
        /// </summary>
        MNALOHA = 7,
        /// <summary>
        /// The parser MNOTHER.
        /// </summary>
        MNOTHER = 8,
        /// <summary>
        /// The parser MNMARCH.
        /// </summary>
        MNMARCH = 9,
        /// <summary>
        /// The parser MNCUSTOMSERIALSOLO.
        /// </summary>
        MNCUSTOMSERIALSOLO = 10,
        /// <summary>
        /// The parser MNSICOM.
        /// </summary>
        MNSICOM = 11,
        /// <summary>
        /// The parse MNSPEEDLINE.
        /// </summary>
        MNSPEEDLINE = 12,
        /// <summary>
        /// The parser MNGILBARCO.
        /// </summary>
        MNGILBARCO = 13,
        /// <summary>
        /// The parser MNVERIFONE.
        /// </summary>
        MNVERIFONE = 14,
        /// <summary>
        /// The parse COMTREX.
        /// </summary>
        COMTREX = 191,
        /// <summary>
        /// The parser SUBSHOP2000.
        /// </summary>
        SUBSHOP2000 = 15,
        /// <summary>
        /// The parser RADIANT.
        /// </summary>
        RADIANT = 16,
        /// <summary>
        /// The parser GILBARCO.
        /// </summary>
        GILBARCO = 17,
        /// <summary>
        /// The parser PROFITRACK.
        /// </summary>
        PROFITRACK = 18,
        /// <summary>
        /// The parser CAPRI.
        /// </summary>
        CAPRI = 19,
        /// <summary>
        /// The parser SOFTPOS.
        /// </summary>
        SOFTPOS = 20,
        /// <summary>
        /// The parser MNCENTRAL.
        /// </summary>
        MNCENTRAL = 21,
        /// <summary>
        /// The parser MNPINNACLE.
        /// </summary>
        MNPINNACLE = 23,
        /// <summary>
        /// The parse MAITRED.
        /// </summary>
        MAITRED = 24,
        /// <summary>
        /// The parser MICROS3700.
        /// </summary>
        MICROS3700 = 25,
        /// <summary>
        /// The parse MICROSSIMPHONY.
        /// </summary>
        MICROSSIMPHONY = 26,
        /// <summary>
        /// The parser TOAST.
        /// </summary>
        TOAST = 27,
        /// <summary>
        /// The parser XPIENT.
        /// </summary>
        XPIENT = 28,
        /// <summary>
        /// The parser RADIANTDTT.
        /// </summary>
        RADIANTDTT = 29,
        /// <summary>
        /// The parser REVENTION.
        /// </summary>
        REVENTION = 30,
        /// <summary>
        /// The parser TOSHIBA.
        /// </summary>
        TOSHIBA = 31,
        /// <summary>
        /// The parser KWI.
        /// </summary>
        KWI = 32,
        /// <summary>
        /// The parse UNIWELL.
        /// </summary>
        UNIWELL = 33,
        /// <summary>
        /// The parser CLOVER.
        /// </summary>
        CLOVER = 34,
        /// <summary>
        /// The parser APPLEBEES.
        /// </summary>
        APPLEBEES = 35,
        /// <summary>
        /// The parser ZENIA.
        /// </summary>
        ZENIA = 36,
        /// <summary>
        /// The parse WINREST.
        /// </summary>
        WINREST = 37,
        /// <summary>
        /// The parser POSSERVICE.
        /// </summary>
        POSSERVICE = 253,
        /// <summary>
        /// The parser LEGACY.
        /// </summary>
        LEGACY = 254,
        /// <summary>
        /// The parser ASR.
        /// </summary>
        ASR = 255,
        /// <summary>
        /// The parser CONTROLLER_REGISTRATION.
        /// </summary>
        CONTROLLER_REGISTRATION = 256,
        /// <summary>
        /// The parser IDENTIFIED_LOCATION.
        /// </summary>
        IDENTIFIED_LOCATION = 257,
        /// <summary>
        /// The parser IDENTIFIED_LOCATION_REGISTRATION.
        /// </summary>
        IDENTIFIED_LOCATION_REGISTRATION = 258,
        /// <summary>
        /// The parser CONTROL_CENTER_DETAILS.
        /// </summary>
        CONTROL_CENTER_DETAILS = 259,
        /// <summary>
        /// The parser THUMBNAIL.
        /// </summary>
        THUMBNAIL = 416,
        /// <summary>
        /// The parser CAMERAS
        /// </summary>
        CAMERAS = 426,
        /// <summary>
        /// The parser REGISTERS
        /// </summary>
        REGISTERS = 427,
        /// <summary>
        /// The parser VIDEOARCHIVE
        /// </summary>
        VIDEOARCHIVE = 442,
        /// <summary>
        /// The parser LICENSEPLATE
        /// </summary>
        LICENSEPLATE = 443,
        /// <summary>
        /// The parser NOTIFICATIONS
        /// </summary>
        NOTIFICATION = 444,
        /// <summary>
        /// The parser DRIVEHEALTH
        /// </summary>
        DRIVEHEALTH = 445,
        /// <summary>
        /// The parser SNS
        /// </summary>
        SNS = 446,
        /// <summary>
        /// The parser UNIFIEDPOS
        /// </summary>
        UNIFIEDPOS = 447,
        /// <summary>
        /// The parser NCRSILVER
        /// </summary>
        NCRSILVER = 448,
        /// <summary>
        /// The parser PANASONIC7900 = 22,
        /// </summary>
        PANASONIC7900 = 22,
        /// <summary>
        /// The parser CONTROLLER_MANAGEMENT_DETAILS
        /// </summary>
        CONTROLLER_MANAGEMENT_DETAILS = 449,
        /// <summary>
        /// The parser CONTROLLER_INSTALLER_PARAMETERS
        /// </summary>
        CONTROLLER_INSTALLER_PARAMETERS = 450,
        /// <summary>
        /// The parser CONTROLLER_PACKAGES
        /// </summary>
        CONTROLLER_PACKAGES = 451,
        /// <summary>
        /// The parser MOTIONALERTS
        /// </summary>
        MOTIONALERTS = 452,
        /// <summary>
        /// The parser DATAEXCHANGEAPI
        /// </summary>
        DATAEXCHANGEAPI = 453,
        /// <summary>
        /// The parser CONTROLLER_LOGS
        /// </summary>
        CONTROLLER_LOGS = 454,
        /// <summary>
        /// The parser BRINK
        /// </summary>
        BRINK = 455,
        /// <summary>
        /// The parser REVEL
        /// </summary>
        REVEL = 456,
        /// <summary>
        /// The parser VERIFONE
        /// </summary>
        VERIFONE = 457,
        /// <summary>
        /// The parser SPEEDLINE
        /// </summary>
        SPEEDLINE = 465,
        /// <summary>
        /// The parser LAVUPOS
        /// </summary>
        LAVUPOS = 466,
        /// <summary>
        /// The parser FOCUS
        /// </summary>
        FOCUS = 42,
        /// <summary>
        /// The parser POSITOUCH
        /// </summary>
        POSITOUCH = 185,
        /// <summary>
        /// The parser GEOVISION_SENSOR
        /// </summary>
        GEOVISION_SENSOR = 43,
        /// <summary>
        /// The parser TECHRYDESIMPHONY
        /// </summary>
        TECHRYDESIMPHONY = 44,
    }
}
