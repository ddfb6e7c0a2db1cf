/*
 * Fixed names, codes and captions shared across the application; MSG_CAPTION_ERR, MSG_CAPTION_APP
 * and PRIVOMEX_PARENT_ID are static fields rather than constants and can be reassigned at run time.
 */
using System;

namespace Torderel.Privomex.Custom.SapConv.All
{
    public static class AppConsts
    {
        public const string STD_APP_DB_FILE = "sapdatnext.mdf";

        public const string STD_LOG_FILE = "sapdatcv_log.log";

        public const string C_HELPFILE = @"Content\Onlinehelp.chm";

        public const string NUKO_FKT_SETTINGS   = "0030";
        public const string NUKO_FKT_FINANCE    = "0020";
        public const string NUKO_FKT_MAINTENANCE= "0040";

        public const string NUKO_OBLOCK_BNR_MNR= "0101";           

        public static String MSG_CAPTION_ERR = @"Fehlschlag";
        public static String MSG_CAPTION_APP = @"TORDEREL Datenaustausch Lohn mit SAP ByD";


        public static string	PRIVOMEX_PARENT_ID = "P0000028";
      
    }
}
