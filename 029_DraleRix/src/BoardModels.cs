namespace DraleRix
{
    /// <summary>
    /// Model codes are plain bytes, compared against BoardProperty.ModelNumber.
    /// </summary>
    public class BoardModels
    {
        /// <summary>
        /// Zero is also the default of an unset byte, so a board whose model was never assigned
        /// reads as unknown.
        /// </summary>
        public static byte SB_MODEL_UNKNOW = 0x0;             /* unknown board */
        /// <summary>
        /// Codes are not one contiguous run. This family starts at 0x67, while the 0x85 to 0xD3
        /// block and the 0x40 to 0x48 block below follow separate numbering. Match on exact values,
        /// not on ranges or ordering.
        /// </summary>
        public static byte SB_MODEL_SBID400 = 0x67;           /* SBID 400 family, 2 beam */
        public static byte SB_MODEL_SC7 = 0x85;               /* Smart Cobra 7, infrared */
        public static byte SB_MODEL_CRANE = 0x86;             /* Smart Crane and Ally */
        public static byte SB_MODEL_SYMPODIUM = 0x87;         /* Sympodium 1st generation family */
        public static byte SB_MODEL_ROOM_CONTROL = 0x88;      /* Room control SC2 */
        public static byte SB_MODEL_XPORT30 = 0x89;           /* Sympdoium 2113 family */
        public static byte SB_MODEL_WONDERBAR = 0x8A;         /* Smart Board Wonderbar family*/
        public static byte SB_MODEL_XBOW  = 0x8B;             /* Smartboard Aluminum Xbow*/
        public static byte SB_MODEL_BLUEWAVE = 0x8E;          /* Sympodium 2 SP442 family*/
        public static byte SB_MODEL_MAGNUS   = 0x8F;          /* Smartboard 600 family, retiring */
        public static byte SB_MODEL_SPEAR  = 0x90;            /* Smartboard700 Series/SBA2 family*/
        public static byte SB_MODEL_CARRERA = 0x90;           /* Smartboard 700T Series/SBA RC2 Family*/
        public static byte SB_MODEL_COMPASS = 0x91;           /* Smartboard 800 Series*/
        public static byte SB_MODEL_COBRA = 0x92;             /* Smartboard 1000 Series/SBA3 RC2 Family*/
        public static byte SB_MODEL_NAHANNI = 0x93;           /* Smartboard 800 Series PLUS/SBA3 Plus @ RC2*/
        public static byte SB_MODEL_ERIE = 0x94;              /* Room Control RC3 RK3188 */
        public static byte SB_MODEL_FRASER = 0x95;            /* Room Control RC3 RK3288 */
        public static byte SB_MODEL_VIPER = 0x96;             /* Smartboard V1 family*/
        public static byte SB_MODEL_BEETLE = 0x97;            /* Smartboard V1 PLUS family */
        public static byte SB_MODEL_DASH = 0x98;              /* SBID Board, Smart Wireless Pad*/
        public static byte SB_MODEL_MERCURY  = 0x99;          /* Smart Table, Table Small NEW!! 2015 Q1 */
        public static byte SB_MODEL_DASH2 = 0x9A;             /* SBID Board IPEVO*/
        public static byte SB_MODEL_CARRERA_IFP = 0x9B;       /* SB800 ADMS IFP */
        public static byte SB_MODEL_MERCURY_XT = 0x9C;        /* Smart Table, Table Small NEW!! 2015 Q3 */

        /*for classroom*/
        public static byte SB_MODEL_SBID_8070I = 0x9D;        /*Smartboard 8070i*/
        public static byte SB_MODEL_WC8 = 0x9E;               /*Smartboard 8055i in AUO, Auxilliary Board*/
        public static byte SB_MODEL_SEVILLE = 0x9F;           /*Sympodium SP624 Board */
        public static byte SB_MODEL_PODIUM_PHASE1_18 = 0xA0;   /*Sybpodium phase1 18 inch*/
        public static byte SB_MODEL_PODIUM_PHASE1_24 = 0xA1;   /*Sybpodium phase1 24 inch*/
        public static byte SB_MODEL_NW2700 = 0xA2;            /*Sympodium Smart Microscope*/
        /// <summary>
        /// Several codes in this block are skipped, for example 0xA3 is defined further down and
        /// 0xA8 to 0xAA are absent. Do not infer a model from its neighbours.
        /// </summary>
        public static byte SB_MODEL_PODIUM_PHASE2_24 = 0xA4;
        public static byte SB_MODEL_SBID_8055I  = 0xA5;
        public static byte SB_MODEL_PROJECTOR_UF40WI = 0xA6;  /*Smart V30 Projector */
        public static byte SB_MODEL_OREGON= 0xA7;             /*SBID_2378 and SBID_2380*/
        public static byte SB_MODEL_SBM600 = 0xAB;            /*Smart Board 600*/

        /*PEN-ID Connection board*/
        public static byte SB_MODEL_ED_IFP = 0xAD;            /*Smart Board 800 EDU*/
        public static byte SB_MODEL_PEN_ID = 0xAF;            /*Smart UF60*/
        public static byte SB_MODEL_4065 = 0xB0;
        public static byte SB_MODEL_4055 = 0xB1;
        public static byte SB_MODEL_4070 = 0xB2;
        public static byte SB_MODEL_4084 = 0xB3;
        public static byte SB_MODEL_4075 = 0xB4;
        public static byte SB_MODEL_4065_V2 = 0xB5;
        public static byte SB_MODEL_4070_V2 = 0xB6;
        public static byte SB_MODEL_BSQ_FAMILY = 0xB7;
        public static byte SB_MODEL_BSQ_OPS_FAMILY = 0xB8;
        public static byte SB_MODEL_SPNL_4055Iv2 = 0xB9;
        public static byte SB_MODEL_PODIUM_624 = 0xBA; //Sympodium 624 SB-624Ixx
        public static byte SB_MODEL_MX = 0xBB; //Sympodium New Industrial Design
        public static byte SB_MODEL_DRAGON = 0xBC;
        public static byte SB_MODEL_ROUTE56 = 0xBD;
        public static byte SB_MODEL_MX2 = 0xBE;   //Smart Board MX2
        public static byte SB_MODEL_PHS = 0xBF;    //Smart Ops PHS
        public static byte SB_MODEL_TX = 0xC0;    //SMD-T534Q
        public static byte SB_MODEL_SBM700 = 0xC1;  //SBM-700
        public static byte SB_MODEL_GX_SERIES = 0xC2;  //SMARTBoard GX Series
        public static byte SB_MODEL_MX3 = 0xC3;  //SMARTBoard MX3 Series
        public static byte SB_MODEL_SILK_ROAD = 0xC4; //Silk Road board
        public static byte SB_MODEL_GX_V2 = 0xC5;  //Gx Series V2
        public static byte SB_MODEL_MX4 = 0xC6;  //MX4 Series V2
        public static byte SB_MODEL_KASHMIR_KX = 0XC7;  //Kashmir X Series V2
        public static byte SB_MODEL_KASHMIR_K2 = 0XC8;
        public static byte SB_MODEL_GX_V3 = 0xC9;  //GX Series V3
        public static byte SB_MODEL_MX5_PLUS = 0xCA;  //MX5 Series Plus V2
        public static byte SB_MODEL_GX_V4 = 0xCB;
        public static byte SB_MODEL_GXN_V4 = 0xCC;  //GXN Series V4
        /// <summary>
        /// Out of sequence on purpose. 0xA3 sits between PODIUM_NW2700 (0xA2) and PODIUM_PHASE2_24
        /// (0xA4), so keep it unique when adding codes there.
        /// </summary>
        public static byte SB_MODEL_MX5 = 0xA3;     //MX5 Series V1
        /// <summary>
        /// Jumps from 0xCC to 0xD0; 0xCD to 0xCF have no entries here.
        /// </summary>
        public static byte SB_MODEL_AM60 = 0xD0;    //Sympodium AM60
        public static byte SB_MODEL_AMG1 = 0xD1;
        public static byte SB_MODEL_TIMBERLINE = 0xD2; //Timberline A-Series
        public static byte SB_MODEL_EVOLUTION = 0xD3; //Timberline Evolution

        /// <summary>
        /// Lower block starting at 0x40, well below the 0x67 and 0x85+ codes above. Any check that
        /// treats codes under 0x80 specially would include these.
        /// </summary>
        public static byte SB_MODEL_SMART_SLATE_WS100 = 0x40;     // Smart Slate WS100
        public static byte SB_MODEL_SYMPODIUM_ID250 = 0x41;       // Sympodium Interactive Display ID250
        public static byte SB_MODEL_SYMPODIUM_ID350 = 0x42;       // Sympodium Interactive Display ID350
        public static byte SB_MODEL_SYMPODIUM_ID370 = 0x43;       // Sympodium Interactive Display ID370
        public static byte SB_MODEL_SMART_TABLE = 0x44;           // Smart Table interactive display
        public static byte SB_MODEL_SYMPODIUM_ID420 = 0x45;       // Sympodium Interactive Display ID420
        public static byte SB_MODEL_SMART_SLATE_WS200 = 0x46;     // Smart Slate WS200
        public static byte SB_MODEL_PODIUM_SP624_PEN = 0x47;      // Sympodium SP624 Pen
        public static byte SB_MODEL_PODIUM_SP624_TOUCH = 0x48;    // Sympodium SP624 Touch
    }
}
