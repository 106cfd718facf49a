// AllSettings and SupportPackageDialog name these namespaces but use none of their types.
namespace Scan.DataTypes.Common { }

namespace Scan.DataTypes.CtxResultTypes { }
