/* Stand-in for the native DirectXTex plug-in's entry point, which the Xbox session manager imports by [DllImport]. */
int InitializePlugin(int creationFlags)
{
	return 0;
}
