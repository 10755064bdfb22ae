/*
 * Response returning tasks, each with its resources, travels and summary field values.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class TaskResponse : BaseResponse
    {
        public TaskDTO[] Tasks { get; set; }
    }
}
