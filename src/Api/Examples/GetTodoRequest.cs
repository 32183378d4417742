using System;
using UnityEngine;
using Networking;
using Networking.Attributes;

namespace Api.Examples
{
    [Serializable]
    [Url("https://jsonplaceholder.typicode.com/todos/22")]
    public class GetTodoRequest:RequestBase<GetTodoRequest.PostObject,GetTodoRequest.ResponseObject>,IRequest
    {
        [Serializable]
        public class PostObject
        {
        }
        [Serializable]
        public class ResponseObject
        {
            public string userId;
            public int id;
            public string title;
            public bool completed;
        }
    }
}
