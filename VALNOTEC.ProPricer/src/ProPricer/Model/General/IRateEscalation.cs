using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the client application representation of a rate escalation element.</summary>
    public interface IRateEscalation : IBusinessObject, IRateSource, ITimescaleProvider {
        /// <summary>Defines the base date of this escalation element.</summary>
        TimeFrame BaseDate { get; set; }

        /// <summary>Defines the number of additional periods this escalation element has past its <see cref="BaseDate"/>.</summary>
        int Extend { get; set; }

        /// <summary>Defines the base rate of this escalation element.</summary>
        double? BaseRate { get; set; }

        /// <summary>Defines the step of this escalation element.</summary>
        int Step { get; set; }

        /// <summary>Defines the factor of this escalation element.</summary>
        double Factor { get; set; }
    }
}
