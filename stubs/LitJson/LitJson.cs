// Stand-in for LitJson: the game only names the namespace LitJson (in `using` lines);
// a namespace exists only with a type in it, hence one placeholder type.
namespace LitJson { internal class Placeholder { } }
