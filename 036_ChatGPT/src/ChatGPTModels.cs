/*
 * Maps the Model enum to the model id strings sent to the OpenAI API when the engine sets its
 * default model.
 */
namespace ChatGPT;

public static class ChatGPTModels
{
    public static string ChatGpt3_5Turbo => "gpt-3.5-turbo";
    
    public static string Gpt_4 => "gpt-4";
    
    public static string Gpt_4_32k => "gpt-4-32k";

    /// <summary>
    /// Any value outside the three named members, such as a cast integer, throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static string EnumToString(this Model model)
    {
        return model switch
        {
            Model.ChatGpt3_5Turbo => ChatGpt3_5Turbo,
            Model.Gpt_4 => Gpt_4,
            Model.Gpt_4_32k => Gpt_4_32k,
            _ => throw new ArgumentOutOfRangeException(nameof(model), model, null)
        };

    }

    public enum Model
    {
        ChatGpt3_5Turbo,
        Gpt_4,
        Gpt_4_32k
    }

}
