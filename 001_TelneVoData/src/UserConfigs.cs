namespace TelneVo.User
{
    /// <summary>
    /// The user's settings: program constants per user (Current) and the parameters the program was
    /// started with (ExecParams).
    /// </summary>
    public class UserConfigs
    {
        public class ProgramConstsType
        {
            /// <summary>
            /// Bytes that one burst transfer may read or write at most.
            /// </summary>
            public int BurstReadBufferSize { get; set; } = 64;
            public int BurstWriteBufferSize { get; set; } = 64;
        }

        public class ExecParamsType
        {
            /// <summary>
            /// Engineering mode shows what only engineers use (e.g. the batch commands of Run Script).
            /// </summary>
            public bool EngMode { get; set; }
        }

        public static UserConfigs Current { get; } = new UserConfigs();

        public static ExecParamsType ExecParams { get; } = new ExecParamsType();

        public ProgramConstsType ProgramConsts { get; } = new ProgramConstsType();
    }
}
