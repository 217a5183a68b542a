namespace MuxCommon
{
}
