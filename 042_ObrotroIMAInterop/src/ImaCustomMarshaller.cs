namespace Obrotro.IMA.Interop
{
	using System;
	using System.Security.Cryptography;
	using Obrotro.IMA;
	using System.Security;
	using System.Globalization;
	using System.Text;
	using System.Reflection;

    /// <summary>
    /// Marshals calls for one handler method by reflection. Arguments and by-ref results go on the
    /// wire in parameter declaration order, so both ends must walk the parameters the same way.
    /// </summary>
    internal class ImaCustomMarshaller : EventMarshaller
    {
        private System.Reflection.ParameterInfo[] paramsInfo;

        public override void Initialize()
        {
            // Cached once. It is indexed with the same index as the args array, so the two must
            // line up one to one.
            paramsInfo = this.MethodInfo.GetParameters();
        }

        public override Message MarshalRequest(object[] args, int firstArg)
        {
            MessageCode msgCode = EventHandlerAttribute.GetMessageCode(this.MethodInfo);
            Message request = this.MessageFactory.CreateMessage(msgCode, EventHandlerAttribute.GetCustomAttribute(this.MethodInfo).Version);

            // Arguments before firstArg are never sent. Out parameters carry nothing in a request.
            for (int count = firstArg; count < args.Length; ++count)
            {
                if (!paramsInfo[count].IsOut)
                {
                    // A null input fails the whole call, and the partly written message is not
                    // returned.
                    if (args[count] == null)
                    {
                        throw new ArgumentNullException(paramsInfo[count].Name);
                    }

                    // The order matters: a NoArraySize array is tried first, then a SizeIs array,
                    // and only then the plain type writer. A parameter carrying both attributes is
                    // sent without a size.
                    if (WriteNoSizeArray(request, paramsInfo[count], (Object)(args[count])))
                        continue;

                    if (WriteSizeIsArray(request, args, paramsInfo[count], (Object)(args[count])))
                        continue;
                            
                    request.Writer.Write(paramsInfo[count].ParameterType, args[count]);
                }
            }

            return request;
        }
 
        public override object UnMarshalResponse(object[] args, int firstArg, Message response)
        {
            Object result = null;
            // Replies for methods marked NoImaResult have no leading status to read.
            bool checkResultForExtraErrorInfo = Attribute.GetCustomAttribute(this.MethodInfo, typeof(NoImaResultAttribute)) == null;

            // I believe all IMA APIs will always return an IMAResult as the return value of the native function, except that one cannot
            // guarentee this, and since the alternative is to just to try and read the value anyway then if IMA didn't return an IMAResult
            // then things would start to go very wrong! 
            IMAResult imaResult = IMAResult.Success;
            if (checkResultForExtraErrorInfo)
            {
                imaResult = (IMAResult)response.Reader.Read(typeof(IMAResult));
            }

            int count = firstArg;
            // When the method itself returns IMAResult, the caller gets the code rather than an
            // exception, and no separate return value is read.
            if (this.MethodInfo.ReturnType == typeof(IMAResult))
            {
                result = imaResult;
            }
            else
            {                
                // This throws before the return value or any by-ref value is read.
                IMAException.ThrowIfError(imaResult);
                if( this.MethodInfo.ReturnType != null && this.MethodInfo.ReturnType != typeof(void))
                {
                    result = response.Reader.Read(this.MethodInfo.ReturnType);
                }
            }

            // If the request returned any sort of error status then some out params won't have been written by the request handler server-side
            // so we just assume these are null instances
            if (!IsError(imaResult))
            {
                // do not return any values with sensible values for out parameters if an
                // error was returned. Just Skip over the reads below  to ensure that 
                // these params have some default value.
                for (; count < args.Length; count += 1)
                {
                    // Ref and out parameters alike are read back, in the order MarshalResponse
                    // writes them. Special strings and sized arrays are tried before the plain
                    // type reader.
                    if (paramsInfo[count].ParameterType.IsByRef)
                    {
                        if (ReadNotNullTerminatedString(response, paramsInfo[count], ref args[count]))
                            continue;

                        if (ReadSizeIsArray(response, args, paramsInfo[count], ref args[count]))
                            continue;
                            
                        args[count] = response.Reader.Read(paramsInfo[count].ParameterType);
                    }
                }
            }

            return result;
        }

        public override void UnMarshalRequest(Message request, object[] args, int firstArg)
        {
            // args must be at least paramsInfo.Length long. Out parameters start as null so the
            // handler can fill them.
            for (int count = firstArg; count < paramsInfo.Length; count += 1)
            {
                if (!paramsInfo[count].IsOut)
                {
                    // Get the IMA Objects here
                    args[count] = request.Reader.Read(paramsInfo[count].ParameterType);
                }
                else
                {
                    args[count] = null;
                }
            }
        }

        public override Message MarshalResponse(object returnValue, object[] args, int firstArg, Message request)
        {
            EventHandlerAttribute customAttribute = EventHandlerAttribute.GetCustomAttribute(this.MethodInfo);
            // Every reply written here starts with an IMAResult, unless the method is marked NoImaResult.
            Message reply = request.CreateReply(customAttribute.ReplyVersion);
            bool writeImaResult = Attribute.GetCustomAttribute(this.MethodInfo, typeof(NoImaResultAttribute)) == null;
            // unless explicitly told not to, we always assume that EVERY method will return an IMA Result as its first 
            // return value. We made this choice in an effort to simply the server-side marshalling code.
            if (this.MethodInfo.ReturnType == typeof(IMAResult))
            {
                // returnValue must be a boxed IMAResult, because unboxing null throws.
                if (writeImaResult)
                    reply.Writer.Write((IMAResult)returnValue);
            }
            else
            {
                // methods whose return type is not IMAResult still report success first
                // (unless marked NoImaResult), followed by their own return value
                if (writeImaResult)
                    reply.Writer.Write(IMAResult.Success);
                if (this.MethodInfo.ReturnType != typeof(void))
                {
                    if (returnValue == null)
                    {
                        throw new ArgumentNullException("returnValue");
                    }
                    reply.Writer.Write(this.MethodInfo.ReturnType, returnValue);
                }
            }
            // By-ref order here must match the read loop in UnMarshalResponse.
            for (int count = firstArg; count < paramsInfo.Length; ++count)
            {
                if (paramsInfo[count].ParameterType.IsByRef)
                {
                    // RA APIs may NULL and use output parameters as proper output parameters. 
                    // IMA uses some Serialization-style "input & Output" parameters. For some RA API this 
                    // would assert: Value cannot be null.
                    if (args[count] == null)
                    {
                        throw new ArgumentNullException(paramsInfo[count].Name);
                    }
                    
                    reply.Writer.Write(paramsInfo[count].ParameterType, args[count]);
                }
            }
            return reply;
        }
        
        // ImaResultMoreItems is treated as a success value here.
        private static bool IsError(IMAResult result)
        {
            // Treating this as success keeps the out-parameter reads in UnMarshalResponse running
            // for ImaResultMoreItems.
            if (result == ImaUtil.ImaResultMoreItems)
            {
                return false;
            }

            return result.IsError;
        }

        private static bool WriteNoSizeArray(Message reply, ParameterInfo param, Object value)
        {
            Type paramType = param.ParameterType;

		    if (!paramType.IsArray)
			    return false;

            // The flag is true when the attribute is absent. In that case the array is left to the
            // other writers.
            bool noArraySizeAttribPresent = Attribute.GetCustomAttribute(param, typeof(NoArraySizeAttribute)) == null;

		    if (noArraySizeAttribPresent)
			    return false;
    		
		    Array arr = value as Array;

            // pedant-check: noArraySizeAttribPresent should also ensure that paramType is T[] not T[][]
		    Type arrayTypeOfArray = paramType.GetElementType();

		    // Only the elements are written, with no count, so the receiver must learn the length
		    // some other way. An empty array writes nothing.
		    foreach (object arrayItem  in arr)
			    reply.Writer.Write(arrayTypeOfArray, arrayItem);

		    return true;
        }

        private static bool ReadNotNullTerminatedString(Message response, ParameterInfo param, ref Object value)
        {
            Type elementType = param.ParameterType.GetElementType();

            if (!elementType.IsAssignableFrom(typeof(string)))
                return false;

            // As above, the flag is true when the attribute is missing, and the default reader is
            // used.
            bool notNullTerminatedAttribPresent = Attribute.GetCustomAttribute(param, typeof(NotNullTerminatedAttribute)) == null;
            if (notNullTerminatedAttribPresent)
                return false;

            StringBuilder str = new StringBuilder();

            // The length counts 16-bit units. Zero or a negative length gives an empty string. For
            // example, length 3 followed by three units gives a three-character string.
            int len = response.Reader.ReadInt();

            for (int count = 0; count < len; count += 1)
            {
                UInt16 charFromNative = response.Reader.ReadUShort();
                str.Append((char)charFromNative);
            }

            value = str.ToString();
            return true;
        }

        private static bool ReadSizeIsArray(Message response, Object[] args, ParameterInfo param, ref Object value)
        {
            Type elementType = param.ParameterType.GetElementType();
            // This applies only to ref T[] parameters.
            if (!elementType.IsArray)
            {
                return false;
            }

            SizeIsAttribute sizeIsAttrib = Attribute.GetCustomAttribute(param, typeof(SizeIsAttribute)) as SizeIsAttribute;

            if( sizeIsAttrib == null )
                return false;

            int size = 0;
                
            // The count argument must already hold its value, so it has to be an input or an
            // earlier by-ref parameter; a null count argument throws. An array of counts is
            // summed, so {2, 3} reads 5 elements.
            if (args[sizeIsAttrib.SizeIs].GetType().IsArray)
            {
                
                foreach (object sizeIsElement in (Array)args[sizeIsAttrib.SizeIs])
                {
                    // A value above Int32.MaxValue throws OverflowException.
                    size += Convert.ToInt32(sizeIsElement, CultureInfo.InvariantCulture);
                }
            }
            else
            {
                size = Convert.ToInt32(args[sizeIsAttrib.SizeIs], CultureInfo.InvariantCulture);
            }

            // A negative total makes CreateInstance throw.
            Array arr = Array.CreateInstance(elementType.GetElementType(), size);
            Type arrayElementType = elementType.GetElementType();
            for (int i = 0; i < size; i += 1)
            {
                arr.SetValue(response.Reader.Read(arrayElementType), i);
            }
            
            value = arr;
            return true;
        }

        private static bool WriteSizeIsArray(Message reply, Object[] args, ParameterInfo param, Object value)
        {
		    Type paramType = param.ParameterType;

		    if (!paramType.IsArray)
            {
                return false;
            }

            SizeIsAttribute sizeIsAttrib = Attribute.GetCustomAttribute(param, typeof(SizeIsAttribute)) as SizeIsAttribute;
            if (sizeIsAttrib == null)
            {
                return false;
            }

		    // The count argument must be a single number here. Exactly that many elements are
		    // sent: a count above the array length throws from GetValue, and a smaller count sends
		    // only the leading elements.
		    int size = Convert.ToInt32(args[sizeIsAttrib.SizeIs], CultureInfo.InvariantCulture);

		    Array arr = value as Array;
		    Type arrayElementType = paramType.GetElementType();

		    for (int i = 0; i < size; ++i)
			    reply.Writer.Write(arrayElementType, arr.GetValue(i));

		    return true;
        }

    }
}
