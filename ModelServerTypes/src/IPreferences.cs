namespace ModelServerTypes
{
	/// <summary>
	/// Takes one string and returns its converted form, such as translated text.
	/// </summary>
	public delegate string Translator(string sInput);
}//namespace ModelServerTypes
