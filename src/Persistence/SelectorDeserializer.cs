/*
 * Fills a selector block's parameter and port slots from its measurement source. IR remote sources
 * put their zero-based channel in slot 0, and every type except the pressed brick button gets its
 * input port string.
 */
using EV3Programs.Representation;

namespace Persistence
{
    static class SelectorDeserializer
    {

        public static void Deserialize(
            DiscreteMeasurementSource selectorSource,
            string[] ports,
            object[] parameters)
        {
            bool copy_port = true;
            switch (selectorSource.type.MType())
            {
                case "Pressed-Brick-Button":
                    copy_port = false;
                    break;
                case "IR-Remote":
                    parameters[0] = selectorSource.channel - 1;
                    break;
            }
            if (copy_port)
            {
                ports[0] = RepresentationUtil.InputPortToString((InputPort)selectorSource.port);
            }
        }
    }
}
