def RunCommand(is_interactive):
    print("first version")
    return 0
