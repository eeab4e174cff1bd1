/*
 * Maps a source-data API type to the file name of its icon image. Both MYOB variants share one
 * icon. Any other value throws NotImplementedException, so a new API type needs a case here.
 */
using System;
using Workpapers.Next.DTOs.Cirrus.SourceData;

namespace Workpapers.Next.Mappers
{
    public static class CirrusApiTypeToIconSourceMapper
    {
        public static string Map(CirrusApiType apiType)
        {
            switch (apiType)
            {
                case CirrusApiType.ActiveLedger:
                    return "Icon_ActiveLedger.png";
                case CirrusApiType.Xero:
                    return "Icon_Xero.jpg";
                case CirrusApiType.Class:
                    return "Icon_Class.png";
                case CirrusApiType.Myob:
                case CirrusApiType.MyobEssentials:
                    return "Icon_MYOB.png";
                case CirrusApiType.QuickbooksOnline:
                    return "Icon_QBO.png";
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
