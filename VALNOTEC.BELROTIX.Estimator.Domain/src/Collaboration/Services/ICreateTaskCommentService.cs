using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
    public interface ICreateTaskCommentService : ICreateCommentService<TaskActivityFeed, TaskComment>
    {
    }
}
