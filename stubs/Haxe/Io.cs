// Stand-in for Haxe's haxe.io package. GachaParser imports the namespace and uses nothing in it;
// a namespace needs one type to exist, so this holds the one that ends a read (haxe.io.Eof).
namespace haxe.io
{
    public class Eof : System.Exception
    {
    }
}
