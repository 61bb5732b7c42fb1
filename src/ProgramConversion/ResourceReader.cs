namespace ProgramConversion {
    /// <summary>
    /// This delegate will return the contents of the file with 
    /// the given short-name.
    /// </summary>
    public delegate string ResourceReader(string fileName);
}
