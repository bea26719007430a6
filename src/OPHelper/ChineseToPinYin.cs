/*
 * Maps each character of a string to an uppercase initial letter. Each character is first encoded
 * as GB2312. A two-byte code up to 55289 is classified against ordered letter ranges, and a higher
 * code is split into row and column indexes into FirstLetterTable. Any other character is returned
 * as it was. ToPY drives the loop, GetFirstChar encodes one character through the shared
 * GbEncoding, and GetChar picks the letter. All state is static and read-only, so calls need no
 * setup or order.
 */
using System.Text;

namespace OPHelper
{
    internal class ChineseToPinYin
    {
        /// <summary>
        /// Returns a string with exactly one output char per UTF-16 unit of HanZi, built by
        /// appending GetFirstChar's result for each unit in turn; an empty input gives an empty
        /// string and a null input throws when Length is read.
        /// </summary>
        public static string ToPY(string HanZi)
        {
            string result = "";
            for (int i = 0; i < HanZi.Length; i++)
            {
                // Substring(i, 1) takes a single UTF-16 unit, so a character outside the Basic
                // Multilingual Plane is handled as two separate halves.
                result += GetFirstChar(HanZi.Substring(i, 1)).ToString();
            }
            return result;
        }

        /// <summary>
        /// Inclusive on both ends: In(45217, 45252, 45217) and In(45217, 45252, 45252) are both
        /// true.
        /// </summary>
        private static bool In(int low, int high, int value)
        {
            return value <= high && value >= low;
        }

        private static char GetFirstChar(string chineseChar)
        {
            byte[] bytes = GbEncoding.GetBytes(chineseChar);
            char result;
            // Only a two-byte encoding is treated as a Chinese character; a single-byte result, as
            // for an ASCII letter or digit, returns the input character as is.
            if (bytes.Length != 2)
            {
                result = chineseChar[0];
            }
            else
            {
                result = GetChar(bytes[0], bytes[1], chineseChar);
            }
            return result;
        }

        /// <summary>
        /// Combines the two bytes into one code with c1 as the high byte, then chooses between the
        /// table lookup and the range ladder; originChar is the fallback for codes neither path
        /// covers.
        /// </summary>
        private static char GetChar(byte c1, byte c2, string originChar)
        {
            // Example: bytes 0xB0 and 0xA1 give 176 * 256 + 161 = 45217, the lowest code of the
            // 'A' range.
            int code = (c1 << 8) + c2;
            char result;
            // Codes above 55289 skip the ladder, whose last range ends exactly there, and go to
            // the table instead.
            if (code > 55289)
            {
                // Masking with 127 drops the high bit before the offsets; for c1 = 0xD8 the row is
                // 88 - 32 - 56 = 0.
                int row = (c1 & 127) - 32 - 56;
                // For c2 = 0xA1 the column is 33 - 32 - 1 = 0, so bytes 0xD8 0xA1 read
                // FirstLetterTable[0][0].
                int column = (c2 & 127) - 32 - 1;
                // Only rows and columns 0 to 93 that FirstLetterTable holds are looked up; other
                // results, including negatives from a low trail byte, return the original character.
                if (row >= 0 && row < FirstLetterTable.Length && column >= 0 && column <= 93
                    && column < FirstLetterTable[row].Length)
                {
                    result = FirstLetterTable[row][column];
                    return result;
                }
                result = originChar[0];
            }
            else
            {
                // Ranges are tested in ascending order and the first match wins; no branch yields
                // I, U or V. A code below 45217, such as 0xA1A1 = 41377, falls through every test.
                if (In(45217, 45252, code))
                {
                    result = 'A';
                }
                else if (In(45253, 45760, code))
                {
                    result = 'B';
                }
                else if (In(45761, 46317, code))
                {
                    result = 'C';
                }
                else if (In(46318, 46825, code))
                {
                    result = 'D';
                }
                else if (In(46826, 47009, code))
                {
                    result = 'E';
                }
                else if (In(47010, 47296, code))
                {
                    result = 'F';
                }
                else if (In(47297, 47613, code))
                {
                    result = 'G';
                }
                else if (In(47614, 48118, code))
                {
                    result = 'H';
                }
                else if (In(48119, 49061, code))
                {
                    result = 'J';
                }
                else if (In(49062, 49323, code))
                {
                    result = 'K';
                }
                else if (In(49324, 49895, code))
                {
                    result = 'L';
                }
                else if (In(49896, 50370, code))
                {
                    result = 'M';
                }
                else if (In(50371, 50613, code))
                {
                    result = 'N';
                }
                else if (In(50614, 50621, code))
                {
                    result = 'O';
                }
                else if (In(50622, 50905, code))
                {
                    result = 'P';
                }
                else if (In(50897, 51386, code))
                {
                    result = 'Q';
                }
                else if (In(51387, 51445, code))
                {
                    result = 'R';
                }
                else if (In(51446, 52217, code))
                {
                    result = 'S';
                }
                else if (In(52218, 52697, code))
                {
                    result = 'T';
                }
                else if (In(52698, 52979, code))
                {
                    result = 'W';
                }
                else if (In(52980, 53688, code))
                {
                    result = 'X';
                }
                else if (In(53689, 54480, code))
                {
                    result = 'Y';
                }
                else if (In(54481, 55289, code))
                {
                    result = 'Z';
                }
                else
                {
                    // Reached by codes under 45217 and by any code that lies outside every listed
                    // range, so the input character is kept unchanged.
                    result = originChar[0];
                }
            }
            return result;
        }

        /// <summary>
        /// Indexed first by the row and then by the column that GetChar computes; the char found
        /// there is returned directly as the initial letter.
        /// </summary>
        private static readonly string[] FirstLetterTable = new string[]
        {
            @"ДЌДЋЕ“К▒БєВцпФДЈзХЙюМ┼ЙЛктПСъ",
            @"уЪЕфГлцЙБТФ│фДфДуБЭужтЕтНфеццЈфХФуТЊуДёфГёЙўјЙ╝цесіЙўЌЙђѓУљБЙфђтЈ╣ФаЂЙффЙўю",
            @"ТјЦтИѓТБ╣рЎЌСъет▓ЋТЂ║уЦ▓рќЇТЇ│уЦю№ёгТЈїуу┤уюЂТДЪтХХЉтцМеЉЇЙўЪФеЁТјЕТѓІТѕфтЁѓуѓЁтўеТйљуЃўтФ«ВѓЎОЏђЙўўтДхуЦБТ«їуњќуфИТ│╣НљГТЊгтЮиЙефјуїИУЄЙтЕфУЎбуљІтЋюжЦдућБуЎ»ЙЎЅу║г№фЋтЙђТіЉуљЊухЈу«ЮУі┤тј»ТИначГђт░ЮТ╗итЎдторИуєџуџхСђЄсђЉжЃЊтЋфжЙЇУЙйТ│иуљЁТЌ║Тўю",
            @"тЕЄсѓЁтЦёУДЅтА▓жф│С┐ЅфљђТ│хсцитЪДЉТЦХС╣ЅтГду«ўТјфТХЅжџљЉСйЉтДйУљетйдЙЎфТЂХтЮЂОЎфСйЙЙЙ░Т░ЕуЪёуЪўт╝ѓУ┤гуйЈуЪњуЂхтђфтЉџу╗јСиётѓгжђћтЋєуАџжўЌТЄњжћАСћљТЃ«уЎЁуййуЏњтЋЈжђЦтѕаТЈ«ТђгжЁ░тЏхтЂХТёђТ│ЄуњєтєћуХи",
            @"жЁётИЁуЌѓтєгт┤УлтјџуццуъйжўюуццтфєЉЂФу▓йт┐ЃСйЏЙЃЂуфЮу┤бу┕║тбђтў│уѓътАЃТўљуЕєуЙ┤Куёжћ╣уњЕТИфтёдуА╗жДЏТЈЏТўЃС║БсѓўжѓбтиѓжЎўуў┐ТЉёуђЈуБќуЃфТ╗EуЊ»СИЉжЎЕуАЮуДўжЄЅжћћТъге№Е║у┐ЂТЪ│уЏЊуЙ┐УќЎуаўуфџжўљТ▓ЏжЙЎтЙІуёдтљютфбу╗┐ТіАТАёуАФТё│УљЮтарУЄ»УЊЉуЙфУАасД«тІют┤ЮуЎъуЄљтЉњТ▓ФУЉДтХЎТЅџжЈѕжўЉУЌљугју»ўЙХ┐тІњТЊѓуЊдтйГу▓еуЙъУЦёс▒ЕтИєтёЪСИ░уњІу┐ЕжюѕТћ┐ТіџуцЇтєЪуЕцуџѓТѓЈуЄаУЄОСЙЦтЈЉуљФжѕЄтѕБтЕА",
            @"уфижЃЂтЪ╣уХўтўГТІіУб╗У▓ау╝ЁТ▒ЪућџтА▒жЪГТЕ╝ТИцТёЎждЈТђётжхт╣ ахЈуБњТбЁУЎ«уЦ║т»њТљљСИњуѓЁудЅТ╗ЁтѓњтлљУЂйуФЮтќЙжфЁсг▒уќ▒угГтЉ╝тЕџТ░ўУљежђажбЉућФжфЌТ┤улјселтЅЦу▓џтљЇу╝ёС║╣ТЮЙУ«АжњГС╣ўТјЅС╗итЏњУЎЉТФЏuОаБФ╗люђу║њуДЪтЁесгДУўЉТѓЄТђњтєЦтЅ»тјЕТюдуЌ╝уЮЂВћатаЂС╝⌠ есѓтЉюТЎДжЎѕжЎъуДФсЎєжЃЉу│Ъу»ёТѕџтѓЂжњдтјабЎЅтюЃТєђуюЌуаЈудјтѕЌтЁ░У”Ъућ│Тюѕтладуюћуѓ╝У▓ЄтєЇжђџуЃЮтќхжЙёТЌЂуфюжњўжђѓухгтиАуЕ┤ТЪгтѓДтЅІтЈХтццжЏёУљЦу╝еуЄАСИЏСИћСй╗тєѕУўўТћ┤у▓ЙТИфТЄЄТиФТЊЇжЎерїЌжЙџтЈЎтјбуџѓтД╗тј┐жЙѕтЂХу┐ёуљфТЊ╗ТъГуїЌУЕјжўЂТбЊжґ▒жЎќСИќтЃЈтў╝уЕєТЮЃу╝║уѕГудЁтљЏтЙљуЕЂжЏ║уєеТЮ»Тц«ТДЏТ║фтИЁС╝ЅућЈуфљуЩЙтєеТЅхУѓєућГтЋасѓљУћгтѕЕУќўуЎфтДЉС║єуѓєжЇџуЏћжЎгуЮфжЃ┐ТюЌУЙйуѓЅтЅЃуЪГу║гуџќТЦЦу╗мТ│©уђЏтйЁућџу╝ЄуѓфТ╗ЕтєЇС╣ЪуѕиуЌдТЅЈСИџтќЈт▓ИжЪфУЋ┤уе┐тёбтЄйТЏиуеЉуъгтЋхтљ┤ТЛЅт«Итѓ»СИфтЪџтИЇТІюуєЏтАЉуЄ╗У▓ЁТѓЙС║║угИС╗ЂС╗ДуЮЏт░Ђуџ░уЕ║тцЇУйДС╗ЏСИфсПат╣Ћт║ЊТЇИтЎдтЅфТЕйуѓБуїјТѕЌтЋфуйџТЏќТбЪТБаУѕ╣ТЅЇуЪгуїюУЈюжЙиУ▓АчјЕЂжц║уцЈТЦХжЙ╣уљ╗угЪтАгТй║ТА»тєЂуЪ┐уйЉу╝ЈУљїТЪљУЊду╣єти»ТјфТљЂуїФжф│жБЪу░ЉуќФУЎјтИдТ╗АТъёсЃджўЎтВГжФўуюЂжЃЂжѓЮУ░ГжїЃСИЅсЪ│тБгухЮтхЌу«Ъу┤бтАътЈљуљДтЙєжЙітєюуё│тДгТхѕуЄљтфњТЇ╗у║┤уЌ│Т╣ЈжњЄВЁдт«ъжђЈСйет║ажљЈТЋБтѕА",
            @"жЄЄтйЕу╗ЃуЦГжЄЄуЌгуљду╝љуЃгС║є╪ЪУА║жЂџуАгС╝ѕуѓ«ТЅ┐ТіЏТ╗ѓТЇ░Тђ»тЁблју▒ИТюФУѕъуБљуЈГу▓ЪтдБухЏжњЮСИф№Еџуат░ЌУў┐жЕгтљЌжбЈуљљтфњтЇіС╗ѓТЌЂТјітІЃтаДу╝ЁТ╣ЃтЂфтќџж▓┤жѓѕжДЂС╣ѕуЌЁу▓ЏС║даС║ЦуДЃтѓ│уЃдуЊХтЅљтєњт┐ўТЦЮУљЇТ╗ёТхЇт┤ъжЃјтЋ╝тЅцРЁатй╗тѓѓућџуЕєТЪљжЙЎуфєуј│уџѓТѓљу║ЕтѓњТё┐угІТЋЏтЙІТђЇТ«ЊТ▓Ћуе╝СИйжфітх┤ув│ж│ЊС║ЉТЈїСйјТ╗цТјаухБуфЃуфГТЋЦТЮЈуЌ┐угЉтИЮтЊЕСИйтёАТЋЂтєюУйгу┐ўТћгжЂйсфОтў╣тия",
            @"тј╗т▒њжњ╗угХт║љжћёжЎЏжЪетдЅуѓИуфБТЪ▓уЦЅТиаУ▒ЂТаЄуљ│тЋєуј░уїгу┐┤тѓитў│жЃѕтЂ┐теЃтљЙУёѓУњ▓тЪ┐УЊЈу╗┤тЌЙУЄірЈ┤тЋФу╣ЂтЮджйљтдітаѓТЈБУђИу╗┐угЇуфЏтєѕУ░єтђгУљЦтјйтІњТљЁжЙЎуЊљжџєтђњтЂЙТѓЮжЕ┤у┐«уЌ▓у▓¬тГќС║ЅтИДтєцу┤§уЪит«иТЈгжўЃуЃхуИ░ТаўуљджћютдЈтц«Ви▒тЁЇуфЇтЄ┐жЁїжЮњСйъСйЌтѕЉУЋЊуЅхуфбтЈЕтф▒тЮдТАЁТі╝ућ│ТћИуђІуЦъуЁ│уЃ┐тњ╗уютљдтєЌТіфтЎђТіеТъќТђѓТ▓Ѕуљ╝уєхтє▓т┐ФТЈЈтД▓триуЄЄжћГТЊЇТЏ╝уў▓у▒│уЙІТ│і╪Ю╪ДухИтгўУЋДТ»ЁуљЅСИйуЌўТ«ќТ╗њТ│џтцџтйцТ▓љтЎ│тіФтЈЌужЁуіГуєіжЯгти▓Тїфт┤ХжњдуЏљт«ъушјуфЋтЇъуАќТЄхТ║ўС┐║тѓЂугфТ░ИућЕУгџТ▓╣уЂХСИхС╝ъжЪгуцљтјїухљжћљуџІТѓаухўжюёуіиУЄъжЂЂуѓ╗СИГжЪфуњЃУЃ╝Т│Њу▒╝сф»жЎЏТ╝ёуЎйтѓЃТ▒ђУЌћтјЋСИџУўќуђ│УЊитИєуЃЂТІеу┐ЂуѕЄтхЕжЂЌТћИтД░уЌцСИёС╝Љуњџтє░ЙђџТћИтЋітѓётЈЦтЂХтЅЃТйўуЅЪуЄЪуљўжћЈтЌќТбДуёдуфќтИЈсфЎжЪоуЃгт▓щуїЁжЙўтѓ▓ТИќУЕЉтхЅтГљуј»уЪбуфЃжЁќжўѕтўђСИцтіътЁ┐жЙѕтыТЅїтЊЏтЋцу╗║сў╣тЇЁсфА",
            @"тј║суеЦжЁфТћИухюухидаЄхтЄЈтЅфтЂЄуэётЁгті│У┤њуїЃжЋ░тИєТ▓ўу║ат▓Јтдбжњ▒У░бжњ│жќ╗тѓЋтъатіѓТ░┐тЋЅжђфТГЄтєћтђєуЏЌжЮбтЁЃугєу║ЙУаатєЦТЮ»тЈќуъЉуц│Тѓўухду┐ЂТІЏтЂштЃют╝ЃТѕЉтЊЇТ│буГЁУўЪУбѕућ»уЪ│сейТЦГтњцжђбтёљСИекЇ▓уЮЃтєЌуЂ╝уЦєу╗ѕухєСИЮуЪЅтйЮУ╝ЊТЅДТёЇу║ЦТЉџугЏС╝ЈУЇЅС╗ЄСИјС║їС║ѕС║ЉЮфЦС║љС║іС║їС║її╗иС║╝С║╝С║╝С║╝С║╝С║╝С║╝С║╝ТИЃС║▒С║▒С║▓С║│С║їС║їС║їС║іС║іС║іС║їС║║С║╝С║╗С║┐С║яС╝ЂС╝ѓС╝ѓС╝ёС╝є",
            @"С╝ЄС╝ѕС╝ЅС╝јС╝ЈС╝ѓС╝ЏС╝еС╝ЕС╝фС╝ГС╝┤С╝иС╝╗Мї░Ге│С╝┐С╝ЙС╝┐С╝┐С╝ЙС╝ЙС╝ЙС╝╝С╝╝С╝╗С╝ЙС╝йС╝▒С╝│С╝▒САих┤ЕТќЅТъЪтЩІУаЃу╣ЂУЃЄС╣╣тѕ«тЇќС║ЮС║ЉС╝ўС╝ЏС╝ЪС╝АС╝ъС╝аС╝ъС╝ъС╝аС╝तС╝фС╝гС╝EС╝«С╝│С╝хС╝┤С╝хС╝йС╝ЙС╝┐С╝┐С╝┐С╝┐С╝┐С╝┐С╝┐С╝┐С╝┐С╝┐С╝┐С╝┐С╝Хуїеујъу║буњЄухъу┤јТёљжѓБтѓџС╝ЎС╝їС╝їС╝ЎС╝ЎС╝аС╝аС╝аС╝аС╝цС╝еС╝«Мџ╝С╝▒С╝╣С╝▒С╝хС╝хС╝ХС╝ЙС╝╗С╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йС╝йуфЄуфђу╝ѓС╣ѓС╣ЂС╣ЂС╣ЂС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣ЅС╣Йу╗ЎС╣ЙжЏиу▓фуѕитЊўух▓Т│Ут▓фСИ▒угѕС╝БТюђТщЋтиДудЁУй╔жЕХтЈЃухйтЊЌжњЪжЋЌжЕ╣ТќЕу▓┤жЄЎухдтёњжЎЉУ├ЃжЙёУ┤Ютјџт▓ЉтљјУЃЇтЉгтњ«тю║угЉТЎ┐тёГжЎЊТЎњтЁџуВ╝ТїцуЪ«тћфжЎљуД»жѓ▒угЋС║ЏтЊЦС║ДТЅўуџЄС╝БС╝ЃуђєТ╣ўтффТјбТ╗їтАЌТ┤«тџауЌъжЦЋуФатј┐ТјїТЎХтЏЃжЙџТ╣┐Тед"
        };

        /// <summary>
        /// Shared by GetFirstChar for every character. Static readonly fields are initialized in
        /// textual order before first use, so both fields are ready when ToPY first runs.
        /// </summary>
        private static readonly Encoding GbEncoding = Encoding.GetEncoding(@"gb2312");
    }
}
