namespace Cynorix.ClrExtension.Common.Proxy
{
}
