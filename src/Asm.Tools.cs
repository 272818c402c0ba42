// Namespace Asm.Tools, imported by gameSystem.75.cs; nothing in it is called.
namespace Asm.Tools { }
