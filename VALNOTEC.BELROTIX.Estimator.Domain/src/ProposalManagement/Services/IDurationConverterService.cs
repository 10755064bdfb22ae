using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Servicio de negocio que se usará para la conversión de intervalo de días en diferentes escalas.
    /// </summary>
    public interface IDurationConverterService
    {
        /// <summary>
        /// Convierte desde la escala <paramref name="period"/> a la escala <paramref name="constraintPeriod"/>.
        /// </summary>
        Duration ConvertFrom(Period period, Period constraintPeriod);

        /// <summary>
        /// Convierte desde la escala <paramref name="duration"/> a la escala <paramref name="constraintPeriod"/>.
        /// </summary>
        Period ConvertFrom(Duration duration, Period constraintPeriod);
    }
}
