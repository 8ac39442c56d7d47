using UnityEngine;

namespace Rewired {
    /// <summary>
    /// A template for the flight pedals of a flight HOTAS or combined controller.
    /// </summary>
    public interface IFlightPedalsTemplate : IControllerTemplate {
        /// <summary>
        /// The left pedal axis.
        /// </summary>
        IControllerTemplateAxis leftPedal { get; }

        /// <summary>
        /// The right pedal axis.
        /// </summary>
        IControllerTemplateAxis rightPedal { get; }

        /// <summary>
        /// The slide axis.
        /// </summary>
        IControllerTemplateAxis slide { get; }
    }
}
