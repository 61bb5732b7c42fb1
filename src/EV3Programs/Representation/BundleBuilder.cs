namespace EV3Programs.Representation {
    /// <summary>
    /// Builds a bundle (a program with its view state and media) from its pieces. A bundle
    /// parser calls OnBegin, SetProgram, SetViewState, AddSound and AddImage for each media file,
    /// then OnEnd, which returns the finished bundle.
    /// </summary>
    public interface BundleBuilder<TBundle> {
        void OnBegin();
        TBundle OnEnd();
        void SetProgram(ProgramSource programSource);
        void SetViewState(float x, float y, float scale);
        void AddSound(string name, byte[] data);
        void AddImage(string name, byte[] data);
    }
}
