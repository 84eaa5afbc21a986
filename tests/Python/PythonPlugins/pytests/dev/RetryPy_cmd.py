def RunCommand(is_interactive):
    print("retried")
    return 0
