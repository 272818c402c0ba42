// Namespace Asm.Tools, imported by gameSystem_unity_main_loop.cs; nothing in it is called.
namespace Asm.Tools { }
