// TableAlignmentDialog imports this namespace but uses none of its types: declaring it lets that using resolve.
namespace Scan.Plugins.Scanner.Base.DataTypes.Enums;
