/*
 * Lazily created single instance that passes debug text on to whichever GameConsole was last given
 * to SetConsole; until a console is set, AddText drops the text without error.
 */
namespace Assets.Code.Tests
{
    public class DebugTextSingleton
    {
        private static DebugTextSingleton m_Instance;

        private GameConsole m_Console;
        /// <summary>
        /// The private constructor leaves the Instance property as the only way to get an object.
        /// </summary>
        private DebugTextSingleton()
        {}

        public void SetConsole(GameConsole console)
        {
            m_Console = console;
        }

        public void AddText(string str)
        {
            if (m_Console != null)
            {
                m_Console.AddDebugText(str);
            }
        }

        public static DebugTextSingleton Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new DebugTextSingleton();
                }

                return m_Instance;
            }
        }
    }
}
