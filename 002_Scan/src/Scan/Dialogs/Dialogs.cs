// SharpenSmoothenPanel and SpeedPanel name this namespace; they use no type from it.
namespace Scan.Dialogs;
