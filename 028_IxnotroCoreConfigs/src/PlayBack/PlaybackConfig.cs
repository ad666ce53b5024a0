using System.Xml.Serialization;
using Ixnotro.Common.Types;
using UtilsCommon;

namespace Ixnotro.Core.Configs.PlayBack
{
}
