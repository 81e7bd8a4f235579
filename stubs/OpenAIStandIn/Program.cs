// Stands in for the OpenAI API: run with --urls=http://127.0.0.1:PORT --ApiKey=KEY and point the
// client's base address at it (036's ChatGPTEngine reads OPENAI_BASE_URL).
OpenAIStandIn.StandIn.Create(args).Run();
