using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaZa.BriteFen.Objects.Parsers
{
    /// <summary>
    /// Values are written to JSON as member names. Renaming a member breaks existing JSON;
    /// renumbering breaks stored integers.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ParserType
    {
        // Каждое место будет указывать тип парсера для записи его в данной форме,
        // а уже преобразовывать в int, если это нужно будет, обобщенный код этим не занимается
        UNKNOWN = 0,
        SICOM = 1,
        SUBWAYPOS = 2,
        ALOHA = 3,
        MICROS = 4,
        PAR = 5,
        MNRADIANT = 6,
        MNALOHA = 7,
        MNMARCH = 8,
        MNCUSTOMSERIALSOLO = 9,
        MNSICOM = 10,
        MNSPEEDLINE = 11,
        MNGILBARCO = 12,
        MNVERIFONE = 13,
        
        COMTREX = 14,
        GILBARCO = 15,
        PROFITRACK = 16,
        POSSERVICE = 17,
        SOFTPOS = 18,
        CAPRI = 19,

        /// <summary>
        /// Values 20 and 31 are unassigned. A new parser must take a number that no member already
        /// uses.
        /// </summary>
        MNCENTRAL = 21,

        PANASONIC7900 = 22,

        MNPINNACLE = 23,

        MAITRED = 24,
        MICROS3700 = 25,
        MICROSSIMPHONY = 26,
        TOAST = 27,
        XPIENT = 28,
        RADIANTDTT = 29,
        REVENTION = 30,
        SUBSHOP2000 = 32,
        NCRSILVER = 33,

        /// <summary>
        /// These values are out of numeric order (69, then 201, then 34). Check every member before
        /// assigning a new number.
        /// </summary>
        STAKENSHAKE = 69,
        RADIANT = 201,
        BRINK = 34,
        REVEL = 35,
        VERIFONE = 36,
        DATAEXCHANGEAPI = 37,
        TOSHIBA = 38,
        SPEEDLINE = 39,
        LAVUPOS = 40,
        KWI = 41,
        GV_IOBOX8 = 42,
        FOCUS = 43,
        GV_IOBOX4 = 44,
        UNIWELL = 45,
        CLOVER = 46,
        POSITOUCH = 47,
        APPLEBEES = 48,
        ZENIA = 49,
        WINREST = 50,
        /// <summary>
        /// Its raw messages are read from the [IN].[SNS_…] tables (MessageReference.InTableName).
        /// </summary>
        IXNOLIN = 51,
        /// <summary>
        /// Labour inputs the 008 labour writers (LaborDbContext) still tell apart; no pre-parser.
        /// </summary>
        TEXTFILE = 52,
        HARBGEMS = 53
    }
}
