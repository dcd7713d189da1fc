/*
 * File-system result whose `Message` is a list of untyped objects. Items of any type can be
 * returned, and the sample holds two strings.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.Api.FileSystem
{
    public class FileSystemApiResult
    {
        public IList<Object> Message { get; set; }
        public FileSystemOperationResult OperationResult { get; set; }
        internal static FileSystemApiResult Sample => new FileSystemApiResult
        {
            Message = new List<Object> { "result1", "result2" },
            OperationResult = FileSystemOperationResult.Success
        };
    }
}
