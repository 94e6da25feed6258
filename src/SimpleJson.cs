// GameController2 imports this namespace but uses nothing from it; saves go through SaveOrLoad.
namespace SimpleJson
{
}
