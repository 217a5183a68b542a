namespace TS_Wapper
{
}
